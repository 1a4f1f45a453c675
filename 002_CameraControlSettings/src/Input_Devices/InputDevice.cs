namespace Camera_Control.Input_Devices
{
    /// <summary>
    /// An input device of the settings file (inputDeviceSettings/inputdevice): a joystick paired with a campad.
    /// Shown in the input-device list of InputDevicesConfiguration.
    /// </summary>
    public class InputDevice
    {
        private string name;

        public int Id { get; }

        public InputDevice(int id, string name, int joystickId, int campadId)
        {
            Id = id;
            this.name = name;
        }

        /// <summary>
        /// The input-device list displays items through ToString, so this name is the text each row
        /// shows.
        /// </summary>
        public override string ToString()
        {
            return name;
        }
    }
}
