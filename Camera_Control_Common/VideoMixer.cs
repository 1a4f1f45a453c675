namespace Camera_Control_Common
{
    /// <summary>
    /// A video mixer of the settings file (videoMixerSettings/videomixer).
    /// </summary>
    public class VideoMixer : NetworkDevice
    {
        public int Port { get; }

        public VideoMixer(int id, long number, string name, string description, string ipaddress, int port)
            : base(id, number, name, description, ipaddress)
        {
            Port = port;
        }
    }
}
