/*
 * Checks that Room and Camera read the settings XML and that a Camera serialises to JSON with its
 * parent room nested. Also checks that each joystick button layout id occurs once, with positive
 * dimensions.
 */
using System.Text.Json;
using System.Xml.Linq;
using Camera_Control_Common;
using Xunit;

namespace Camera_Control.Tests
{
    public class CommonModelTests
    {
        [Fact]
        public void RoomAndCameraReadTheSettingsSchemaAndSerialiseForTheCore()
        {
            // RoomNumber 4000000000 is above int.MaxValue (2147483647), so the check on it passes
            // only if Number is a long.
            XElement roomElement = XElement.Parse(
                "<room id=\"3\"><RoomNumber>4000000000</RoomNumber><RoomName>Studio</RoomName><RoomDescription>Main</RoomDescription>" +
                "<Cameras><CameraID>7</CameraID><CameraID>9</CameraID></Cameras>" +
                "<RoomConfiguration><RecordingPCIPAddress/><KVMOutputPorts/></RoomConfiguration></room>");
            XElement cameraElement = XElement.Parse(
                "<camera id=\"7\"><CameraNumber>2</CameraNumber><CameraName>Left</CameraName><CameraDescription>Wide</CameraDescription>" +
                "<CameraIPAddress>127.0.0.1</CameraIPAddress><CameraConfiguration><KVMInputPort KVMId=\"0\"/></CameraConfiguration></camera>");

            Room room = new Room(roomElement);
            Camera camera = new Camera(cameraElement);
            // Set here so that the serialised camera carries the room.
            camera.ParentRoom = room;

            Assert.Equal(3, room.Id);
            Assert.Equal(4000000000L, room.Number);
            Assert.Equal(new[] { 7, 9 }, room.Cameras);
            Assert.Equal(7, camera.Id);
            Assert.Equal(2L, camera.Number);

            using JsonDocument json = JsonDocument.Parse(JsonSerializer.Serialize(camera));
            // System.Text.Json writes public properties under their own names, so IPAddress and
            // the nested ParentRoom.Cameras array [7, 9] appear as read, with 9 at index 1.
            Assert.Equal("127.0.0.1", json.RootElement.GetProperty("IPAddress").GetString());
            Assert.Equal(4000000000L, json.RootElement.GetProperty("ParentRoom").GetProperty("Number").GetInt64());
            Assert.Equal(9, json.RootElement.GetProperty("ParentRoom").GetProperty("Cameras")[1].GetInt32());
        }

        [Fact]
        public void ButtonLayoutsHoldTheDefaultAndTheSecondCameraLayoutOnceEach()
        {
            // JoystickKeys finds a joystick's layout with Single(j => j.Id == ButtonsLayoutId); the converter divides by Columns
            foreach (int id in new[] { 0, 1 })
            {
                JoystickButtonsLayout layout = Assert.Single(JoystickButtonsLayout.GetButtonLayouts(), j => j.Id == id);
                // The shown layouts are 2 x 3 for id 0 and 2 x 8 for id 1, and both pass.
                Assert.True(layout.Columns > 0 && layout.Rows > 0);
            }
        }
    }
}
