/*
 * Holds one campad's values, which the constructor copies unchanged and which are read-only
 * afterwards. ToString joins number and name, so Number 2 and Name "Desk" show as "#2 Desk".
 */
namespace Camera_Control_Common
{
    /// <summary>
    /// A campad of the settings file (campadSettings/campad).
    /// </summary>
    public class Campad
    {
        public int Id { get; }
        public string Name { get; }
        public long Number { get; }
        public string DeviceID { get; }
        public int KeysNumber { get; }

        public Campad(int id, string name, long number, string deviceId, int keysNumber)
        {
            Id = id;
            Name = name;
            Number = number;
            DeviceID = deviceId;
            KeysNumber = keysNumber;
        }

        public override string ToString()
        {
            return "#" + Number + " " + Name;
        }
    }
}
