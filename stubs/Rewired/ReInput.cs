// Stand-in for Rewired's ReInput: the players and the connected controllers. The keyboard and the
// mouse are always there; joysticks are connected and disconnected by the host or a test, which
// raises the events.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        public static bool isReady => true;
        public static readonly ControllerHelper controllers = new ControllerHelper();
        public static readonly PlayerHelper players = new PlayerHelper();
        public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

        static ReInput() => EngineLoop.Rendered += () => players.Poll();

        /// A fresh start: no pads plugged in, no bindings, no controller used yet.
        internal static void Reset()
        {
            controllers.Reset();
            foreach (Player p in players.All) p.controllers.Reset();
        }

        public sealed class PlayerHelper
        {
            readonly List<Player> all = new List<Player> { new Player(0) };

            public Player GetPlayer(int playerId) => all.Find(p => p.id == playerId);

            internal IEnumerable<Player> All => all;
            internal void Poll() { foreach (Player p in all) p.controllers.Poll(); }
        }

        public sealed class ControllerHelper
        {
            internal readonly Controller keyboard = new Controller(0, "Keyboard", ControllerType.Keyboard, "");
            public Controller Keyboard => keyboard;
            internal readonly Controller mouse = new Controller(0, "Mouse", ControllerType.Mouse, "", "Mouse0", "Mouse1", "Mouse2");
            readonly List<Joystick> joysticks = new List<Joystick>();
            int nextJoystickId;

            public int joystickCount => joysticks.Count;

            /// Plugs in a joystick whose buttons are the named elements; it goes to player 0.
            internal Joystick Connect(string name, Guid hardwareTypeGuid, bool xboxOnePad, params string[] elements)
            {
                var joystick = new Joystick(nextJoystickId++, name, hardwareTypeGuid, elements);
                if (xboxOnePad) joystick.extension = new Platforms.XboxOne.XboxOneGamepadExtension(joystick);
                joysticks.Add(joystick);
                players.GetPlayer(0).controllers.Add(joystick);
                return joystick;
            }

            internal void Reset() => joysticks.Clear();

            /// Unplugs a joystick: players lose it and its maps, then the disconnect event is raised.
            internal void Disconnect(Joystick joystick)
            {
                if (!joysticks.Remove(joystick)) return;
                foreach (Player p in players.All) p.controllers.Remove(joystick);
                ControllerDisconnectedEvent?.Invoke(new ControllerStatusChangedEventArgs(joystick.name, joystick.id, joystick.type));
            }
        }
    }
}
