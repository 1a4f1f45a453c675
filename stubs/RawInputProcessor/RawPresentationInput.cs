// Stand-in for RawInputProcessor: raw keyboard input per device for a WPF window,
// reduced to the members the Camera Control client and settings editor use.
// No device is read on a machine without raw input, so KeyPressed is never raised.
using System;
using System.Windows.Input;
using System.Windows.Media;

namespace RawInputProcessor
{
    public enum RawInputCaptureMode
    {
        ForegroundAndBackground
    }

    public class RawKeyboardDevice
    {
        /// <summary>Device path, e.g. \\?\HID#VID_...#...#{guid}.</summary>
        public string Name { get; }
    }

    public class RawInputEventArgs : EventArgs
    {
        public RawKeyboardDevice Device { get; }

        public Key Key { get; }
    }

    public class RawPresentationInput
    {
        public RawPresentationInput(Visual visual, RawInputCaptureMode captureMode)
        {
        }

        /// <summary>Never raised: handlers are accepted and dropped.</summary>
        public event EventHandler<RawInputEventArgs> KeyPressed
        {
            add
            {
            }
            remove
            {
            }
        }
    }
}
