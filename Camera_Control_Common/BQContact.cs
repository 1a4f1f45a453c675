namespace Camera_Control_Common
{
    /// <summary>
    /// A BQ Contact I/O module of the settings file (BQContactSettings/BQContact).
    /// </summary>
    public class BQContact : NetworkDevice
    {
        public BQContact(int id, long number, string name, string description, string ipaddress)
            : base(id, number, name, description, ipaddress)
        {
        }
    }
}
