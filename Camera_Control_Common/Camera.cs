/*
 * Builds a read-only camera from one settings element. Only ParentRoom is left for callers to set
 * afterwards. ToString joins number and name, so Number 3 and Name "Lobby" give "#3 Lobby".
 */
using System.Xml.Linq;

namespace Camera_Control_Common
{
    /// <summary>
    /// A camera of the settings file (cameraSettings/camera), as both programs read it.
    /// </summary>
    public class Camera
    {
        public int Id { get; }
        public long Number { get; }
        public string Name { get; }
        public string Description { get; }
        public string IPAddress { get; }
        public Room ParentRoom { get; set; }

        public Camera(XElement cameraElement)
        {
            // Id and number are parsed, so a missing or non-numeric value throws. The string casts
            // below give null for a missing element instead.
            Id = int.Parse(cameraElement.Attribute("id").Value);
            Number = long.Parse(cameraElement.Element("CameraNumber").Value);
            Name = (string)cameraElement.Element("CameraName");
            Description = (string)cameraElement.Element("CameraDescription");
            IPAddress = (string)cameraElement.Element("CameraIPAddress");
        }

        public override string ToString()
        {
            return "#" + Number + " " + Name;
        }
    }
}
