namespace Camera_Control_Common
{
    /// <summary>
    /// A KVM switch of the settings file (kvmSettings/kvm).
    /// </summary>
    public class Kvm : NetworkDevice
    {
        public int PortsIn { get; }
        public int PortsOut { get; }

        public Kvm(int id, long number, string name, string description, string ipaddress, int portin, int portout)
            : base(id, number, name, description, ipaddress)
        {
            PortsIn = portin;
            PortsOut = portout;
        }
    }
}
