/*
 * Reads one room from its settings element into read-only values, plus the list of integers found
 * under its Cameras child.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Camera_Control_Common
{
    /// <summary>
    /// A room of the settings file (roomSettings/room), as both programs read it.
    /// </summary>
    public class Room
    {
        public int Id { get; }
        public long Number { get; }
        public string Name { get; }
        public string Description { get; }
        public List<int> Cameras { get; }

        public Room(XElement roomElement)
        {
            Id = int.Parse(roomElement.Attribute("id").Value);
            Number = long.Parse(roomElement.Element("RoomNumber").Value);
            Name = (string)roomElement.Element("RoomName");
            Description = (string)roomElement.Element("RoomDescription");
            // Each child of Cameras is parsed as an int in document order, so children 4 and 7
            // give [4, 7]. A missing Cameras element or a non-numeric child throws.
            Cameras = roomElement.Element("Cameras").Elements().Select(c => int.Parse(c.Value)).ToList();
        }

        public override string ToString()
        {
            return "#" + Number + " " + Name;
        }
    }
}
