namespace Camera_Control_Common
{
    /// <summary>
    /// A Box Terminal Multi of the settings file (BoxTerminalMultiSettings/BoxTerminalMulti).
    /// </summary>
    public class BoxTerminalMulti : NetworkDevice
    {
        public BoxTerminalMulti(int id, long number, string name, string description, string ipaddress)
            : base(id, number, name, description, ipaddress)
        {
        }
    }
}
