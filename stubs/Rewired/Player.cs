// Stand-in for Rewired's Player: its buttons are named actions held in the engine's input registry,
// or elements of its controllers bound to the action; it knows which controller was used last (the
// mouse is used when it moves or a button of it is held).
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public sealed class Player
    {
        public readonly int id;
        public readonly ControllerHelper controllers;

        internal Player(int id)
        {
            this.id = id;
            controllers = new ControllerHelper(ReInput.controllers.keyboard, ReInput.controllers.mouse);
        }

        public bool GetButton(string actionName) => Input.IsHeld(actionName) || controllers.Bound(actionName, Input.IsHeld);
        public bool GetButtonDown(string actionName) => Input.WentDown(actionName) || controllers.Bound(actionName, Input.WentDown);

        public sealed class ControllerHelper
        {
            readonly List<Controller> owned = new List<Controller>();
            Controller lastActive;
            Vector3 mouseAt;
            readonly Dictionary<ControllerType, Controller> lastActiveOfType = new Dictionary<ControllerType, Controller>();
            public readonly MapHelper maps = new MapHelper();

            internal ControllerHelper(params Controller[] always) => owned.AddRange(always);

            internal void Add(Controller c) => owned.Add(c);
            internal void Reset()
            {
                owned.RemoveAll(c => c is Joystick);
                maps.Clear();
                lastActive = null;
                mouseAt = Vector3.zero;
                lastActiveOfType.Clear();
            }

            internal void Remove(Controller c)
            {
                owned.Remove(c);
                maps.Forget(c);
                if (lastActive == c) lastActive = null;
                if (lastActiveOfType.TryGetValue(c.type, out Controller last) && last == c) lastActiveOfType.Remove(c.type);
            }

            /// A controller becomes the last active one when one of its elements is held (or the mouse moves).
            internal void Poll()
            {
                bool moved = Input.mousePosition != mouseAt;
                mouseAt = Input.mousePosition;
                foreach (Controller c in owned)
                    if (c != lastActive && (Active(c) || moved && c.type == ControllerType.Mouse)) lastActive = lastActiveOfType[c.type] = c;
            }

            bool Active(Controller c) => c.type == ControllerType.Keyboard ? maps.AnyHeld(c) : c.GetAnyButton();

            internal bool Bound(string action, System.Func<string, bool> state)
            {
                foreach (ActionElementMap m in maps.All(action))
                    if (owned.Contains(m.controller) && state(m.controller.InputName(m.elementIdentifierName))) return true;
                return false;
            }

            public Controller GetLastActiveController() { Poll(); return lastActive; }

            public Controller GetLastActiveController(ControllerType type)
            {
                Poll();
                return lastActiveOfType.TryGetValue(type, out Controller c) ? c : null;
            }
        }

        /// The player's bindings of actions to controller elements.
        public sealed class MapHelper
        {
            readonly List<ActionElementMap> bindings = new List<ActionElementMap>();

            internal ActionElementMap Bind(Controller controller, string actionName, string elementIdentifierName)
            {
                var map = new ActionElementMap(controller, actionName, elementIdentifierName);
                bindings.Add(map);
                return map;
            }

            internal void Forget(Controller c) => bindings.RemoveAll(m => m.controller == c);
            internal void Clear() => bindings.Clear();
            /// The actions bound to an element (by its input name: a key's name, or "Pad/A").
            internal IEnumerable<string> ActionsOf(string inputName) =>
                bindings.FindAll(m => m.controller.InputName(m.elementIdentifierName) == inputName).ConvertAll(m => m.actionName);
            internal IEnumerable<ActionElementMap> All(string action) => bindings.FindAll(m => m.actionName == action);
            internal bool AnyHeld(Controller c) => bindings.Exists(m => m.controller == c && Input.IsHeld(c.InputName(m.elementIdentifierName)));

            /// Adds the controller's maps for the action to results (cleared first); returns their count.
            public int GetElementMapsWithAction(Controller controller, string actionName, bool skipDisabledMaps, List<ActionElementMap> results)
            {
                results.Clear();
                foreach (ActionElementMap m in bindings)
                    if (m.controller == controller && m.actionName == actionName && (m.enabled || !skipDisabledMaps)) results.Add(m);
                return results.Count;
            }
        }
    }
}
