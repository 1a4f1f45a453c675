// Stand-in for SharpDX.DirectInput: the DirectInput device API, reduced to the members
// the Camera Control client and settings editor use. A machine without DirectInput has
// no joystick attached, so device enumeration always returns an empty list.
using System;
using System.Collections.Generic;

namespace SharpDX.DirectInput
{
    public enum DeviceType
    {
        Joystick
    }

    public enum DeviceEnumerationFlags
    {
        AllDevices
    }

    public class DeviceInstance
    {
        public Guid InstanceGuid { get; }

        internal DeviceInstance(Guid instanceGuid)
        {
            InstanceGuid = instanceGuid;
        }
    }

    public class DirectInput : IDisposable
    {
        public DirectInput()
        {
        }

        /// <summary>Returns the attached devices: none without DirectInput.</summary>
        public IList<DeviceInstance> GetDevices(DeviceType type, DeviceEnumerationFlags flags)
        {
            return new List<DeviceInstance>();
        }

        public void Dispose()
        {
        }
    }

    public class JoystickState
    {
        public int X { get; }

        public int Y { get; }

        public int Z { get; }

        public bool[] Buttons { get; } = new bool[128];
    }

    public class Joystick : IDisposable
    {
        public DeviceInstance Information { get; }

        public Joystick(DirectInput directInput, Guid deviceGuid)
        {
            Information = new DeviceInstance(deviceGuid);
        }

        public void Acquire()
        {
        }

        public void Poll()
        {
        }

        /// <summary>Axes centred at 0, no button pressed.</summary>
        public JoystickState GetCurrentState()
        {
            return new JoystickState();
        }

        public void Dispose()
        {
        }
    }
}
