// Stand-in for Rewired's Xbox One pad extension: its named motors drive the pad's motors 0 and 1.
namespace Rewired.Platforms.XboxOne
{
    public enum XboxOneGamepadMotorType { LeftMotor = 0, RightMotor = 1 }

    public sealed class XboxOneGamepadExtension
    {
        readonly Joystick pad;
        internal XboxOneGamepadExtension(Joystick pad) => this.pad = pad;

        public void SetVibration(XboxOneGamepadMotorType motor, float motorLevel) => pad.SetVibration((int)motor, motorLevel);
        public void SetVibration(XboxOneGamepadMotorType motor, float motorLevel, float duration) => pad.SetVibration((int)motor, motorLevel, duration);
    }
}
