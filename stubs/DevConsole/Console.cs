// Stand-in for the DevConsole plug-in: commands registered by name run from a typed line (the rest
// of the line is their argument, parsed to the command's type); what a command throws is logged, as
// the engine logs what a script throws, and the console goes on; what is logged is printed and kept
// until "clear".
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace DevConsole
{
    public abstract class CommandBase
    {
        public readonly string name;
        public readonly string helpText;
        protected CommandBase(string name, string helpText) { this.name = name; this.helpText = helpText; }
        internal abstract void Run(string argument);
    }

    public class Command<T> : CommandBase
    {
        readonly Action<T> method;

        public Command(string name, Action<T> method, string helpText = "") : base(name, helpText) => this.method = method;

        internal override void Run(string argument)
        {
            T value;
            try { value = typeof(T) == typeof(string) ? (T)(object)argument : (T)Convert.ChangeType(argument, typeof(T), CultureInfo.InvariantCulture); }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
            {
                Console.LogError("The argument \"" + argument + "\" is not a valid " + typeof(T).Name);
                return;
            }
            method(value);
        }
    }

    public static class Console
    {
        static readonly Dictionary<string, CommandBase> commands = new Dictionary<string, CommandBase>(StringComparer.OrdinalIgnoreCase);
        internal static readonly List<string> lines = new List<string>();

        public static bool isOpen { get; private set; }
        public static void Open() => isOpen = true;
        internal static void Reset() { commands.Clear(); lines.Clear(); isOpen = false; }
        public static void Close() => isOpen = false;

        /// A later command of the same name replaces the earlier one.
        public static void AddCommand(CommandBase command) => commands[command.name] = command;

        public static void ExecuteCommand(string line)
        {
            line = line.Trim();
            int space = line.IndexOf(' ');
            string name = space < 0 ? line : line.Substring(0, space);
            string argument = space < 0 ? "" : line.Substring(space + 1).Trim();
            if (name.Equals("clear", StringComparison.OrdinalIgnoreCase) && !commands.ContainsKey(name)) lines.Clear();
            else if (commands.TryGetValue(name, out CommandBase command))
            {
                try { command.Run(argument); }
                catch (Exception e) { Debug.LogException(e); }
            }
            else LogError("Command " + name + " not found");
        }

        public static void Log(object message) => Write(message?.ToString() ?? "Null");
        public static void Log(object message, Color color) => Log(message);
        public static void LogError(object message) => Write("Error: " + message);

        static void Write(string text)
        {
            lines.Add(text);
            System.Console.WriteLine(text);
        }
    }
}
