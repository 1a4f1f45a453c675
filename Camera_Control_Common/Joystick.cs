namespace Camera_Control_Common
{
    /// <summary>
    /// A joystick of the settings file (joystickSettings/joystick). InstanceGuid is the JoystickGUID text: a device GUID or "Virtual Device".
    /// </summary>
    public class Joystick
    {
        public int Id { get; }
        public string Name { get; }
        public long Number { get; }
        public string InstanceGuid { get; }
        public int ButtonsLayoutId { get; }

        public Joystick(int id, string name, long number, string instanceGuid, int buttonsLayoutId)
        {
            Id = id;
            Name = name;
            Number = number;
            InstanceGuid = instanceGuid;
            ButtonsLayoutId = buttonsLayoutId;
        }

        public override string ToString()
        {
            return "#" + Number + " " + Name;
        }
    }
}
