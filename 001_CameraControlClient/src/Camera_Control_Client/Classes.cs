/*
 * Plain data holders for the client, with no behaviour beyond storing constructor arguments in
 * properties. One pairs a BoxTerminalMulti with an AUIP string. Another keeps an IP address with
 * six integer status slots.
 */
using System;
using Camera_Control_Common;

namespace Camera_Control_Client
{
    internal class USBDeviceInfo
    {
        /// <summary>
        /// DeviceID has a private setter, so it cannot be changed from outside the class once
        /// constructed.
        /// </summary>
        public USBDeviceInfo(string deviceID) => DeviceID = deviceID;
        public string DeviceID { get; private set; }
    }

    internal class LogMessage
    {
        public LogMessage(string color, string message)
        {
            this.Color = color;
            this.Message = message;
        }

        public string Color { get; set; }

        public string Message { get; set; }
    }

    internal class VirtualInputDevice
    {
        public VirtualInputDevice(string name, string joystickGUID, string campadDeviceID)
        {
            this.Name = name;
            this.CampadDeviceID = campadDeviceID;
            this.JoystickGUID = joystickGUID;
        }

        public string Name { get; set; }
        public string CampadDeviceID { get; set; }
        public string JoystickGUID { get; set; }
    }

    internal class AUIPBTMRelation
    {
        public AUIPBTMRelation(BoxTerminalMulti BTM, String AUIP)
        {
            this.BTM = BTM;
            this.AUIP = AUIP;
        }
        public BoxTerminalMulti BTM { get; set; }
        public String AUIP { get; set; }
    }

    internal class BQContactInputPort
    {
        /// <summary>
        /// The single-argument overload chains to the full constructor, so a port created from just
        /// an address starts with all six statuses at zero.
        /// </summary>
        public BQContactInputPort(string IPAddress) : this(IPAddress, 0, 0, 0, 0, 0, 0) { }

        /// <summary>
        /// The statuses are stored as given, with no range check.
        /// </summary>
        public BQContactInputPort(string IPAddress, int firstStatus, int secondStatus, int thirdStatus, int fourthStatus, int fifthStatus, int sixthStatus)
        {
            this.IPAddress = IPAddress;
            FirstStatus = firstStatus;
            SecondStatus = secondStatus;
            ThirdStatus = thirdStatus;
            FourthStatus = fourthStatus;
            FifthStatus = fifthStatus;
            SixthStatus = sixthStatus;
        }

        public string IPAddress { get; set; }
        public int FirstStatus { get; set; }
        public int SecondStatus { get; set; }
        public int ThirdStatus { get; set; }
        public int FourthStatus { get; set; }
        public int FifthStatus { get; set; }
        public int SixthStatus { get; set; }
    }
}
