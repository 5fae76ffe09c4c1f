// Stand-in for Rewired's controllers: a controller's elements are held in the engine's input
// registry under "<controller name>/<element>" (keyboard keys and mouse buttons under their KeyCode
// name).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType { Keyboard, Mouse, Joystick, Custom }

    public class Controller
    {
        public readonly int id;
        public readonly string name;
        public readonly ControllerType type;
        readonly string prefix;
        readonly string[] elements;

        internal Controller(int id, string name, ControllerType type, string prefix, params string[] elements)
        {
            this.id = id; this.name = name; this.type = type; this.prefix = prefix; this.elements = elements;
        }

        internal string InputName(string element) => prefix + element;

        public bool GetAnyButton() => Array.Exists(elements, e => Input.IsHeld(InputName(e)));
    }

    public sealed class Joystick : Controller
    {
        public readonly Guid hardwareTypeGuid;
        internal object extension;
        readonly Dictionary<int, (float level, float until)> motors = new Dictionary<int, (float, float)>();

        internal Joystick(int id, string name, Guid hardwareTypeGuid, string[] elements)
            : base(id, name, ControllerType.Joystick, name + "/", elements) => this.hardwareTypeGuid = hardwareTypeGuid;

        /// The platform extension of this pad, or null when it has none of that kind.
        public T GetExtension<T>() where T : class => extension as T;

        public void SetVibration(int motorIndex, float motorLevel) => motors[motorIndex] = (motorLevel, float.PositiveInfinity);
        public void SetVibration(int motorIndex, float motorLevel, float duration) => motors[motorIndex] = (motorLevel, Time.unscaledTime + duration);

        /// The motor's level now; a timed vibration stops once its duration has passed.
        internal float GetVibration(int motorIndex) =>
            motors.TryGetValue(motorIndex, out var m) && Time.unscaledTime < m.until ? m.level : 0f;
    }

    /// One binding of an action to a controller element.
    public sealed class ActionElementMap
    {
        internal readonly Controller controller;
        internal readonly string actionName;
        internal bool enabled = true;
        public readonly string elementIdentifierName;

        internal ActionElementMap(Controller controller, string actionName, string elementIdentifierName)
        {
            this.controller = controller; this.actionName = actionName; this.elementIdentifierName = elementIdentifierName;
        }

        /// The key of a keyboard binding; None for other controllers.
        public KeyCode keyCode => controller.type == ControllerType.Keyboard && Enum.TryParse(elementIdentifierName, out KeyCode k) ? k : KeyCode.None;
    }

    public sealed class ControllerStatusChangedEventArgs : EventArgs
    {
        public readonly string name;
        public readonly int controllerId;
        public readonly ControllerType controllerType;

        internal ControllerStatusChangedEventArgs(string name, int controllerId, ControllerType controllerType)
        {
            this.name = name; this.controllerId = controllerId; this.controllerType = controllerType;
        }
    }
}
