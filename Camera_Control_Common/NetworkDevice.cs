namespace Camera_Control_Common
{
    /// <summary>
    /// What the devices reached over the network (KVMs, video mixers, BQ Contacts, Box Terminal Multis) have in common.
    /// </summary>
    public abstract class NetworkDevice
    {
        public int Id { get; }
        public long Number { get; }
        public string Name { get; }
        public string Description { get; }
        public string IPAddress { get; }

        protected NetworkDevice(int id, long number, string name, string description, string ipaddress)
        {
            Id = id;
            Number = number;
            Name = name;
            Description = description;
            IPAddress = ipaddress;
        }

        public override string ToString()
        {
            return "#" + Number + " " + Name;
        }
    }
}
