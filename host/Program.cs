// The start: stands in for the engine's player. Boots the game, then runs the typed commands read
// from standard input, or from the file given as the argument, one a line.
using System;
using System.IO;

static class Program
{
    static int Main(string[] args)
    {
        var game = new GameHost();
        game.Boot();
        using (TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In)
        {
            string line;
            while (!game.QuitRequested && (line = input.ReadLine()) != null)
                if (!game.Run(line)) break;
        }
        return 0;
    }
}
