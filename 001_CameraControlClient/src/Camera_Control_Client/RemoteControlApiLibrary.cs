using SharpDX.DirectInput;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Camera_Control_Client{
    namespace IowKitCs
    {
        //
        // to get / check device related error(s)
        // check out https://kb.codemercs.com/IowKitGetLastError for more information on API functionality
        //
        namespace Enums
        {
            /// <summary>
            /// IOW24_, IOW24PowerVampire and PowerVampire share 0x1501. A product-id switch cannot
            /// tell these products apart, and ToString of that value may return any of the three
            /// names.
            /// </summary>
            public enum IOW_DEVICE : uint
            {
                IOW24_ = 0x1501,        // IO-Warrior24
                IOW40 = 0x1500,         // IO-Warrior40
                IOW56 = 0x1503,         // IO-Warrior56
                IOW24PowerVampire = 0x1501, // IO-Warrior24 PowerVampire
                PowerVampire = 0x1501,  // IO-Warrior PowerVampire
            }

            /// <summary>
            /// READ_ERROR and WRITE_ERROR share -4, here and in IOW_ERR, so a read failure cannot
            /// be told from a write failure by its code.
            /// </summary>
            public enum IOW_STATUS : int
            {
                SUCCESS = 0,        // the operation completed successfully
                INVALID_HANDLE = -8,    // the connection to IO-Warrior was not established
                READ_ERROR = -4,    // an error occurred while reading from or writing to the device
                WRITE_ERROR = -4,   // an error occurred while reading from or writing to the device
                INVALID_PARAMETER = -2, // an invalid parameter was specified  
                NOT_FOUND_ERROR = -9,   // specified IO-Warrior device not found
            }

            public enum IOW_ERR : int
            {
                SUCCESS = 0,        // the operation completed successfully
                INVALID_HANDLE = -8,    // the connection to IO-Warrior was not established
                READ_ERROR = -4,    // an error occurred while reading from or writing to the device
                WRITE_ERROR = -4,   // an error occurred while reading from or writing to the device
                INVALID_PARAMETER = -2, // an invalid parameter was specified  
                NOT_FOUND_ERROR = -9    // specified IO-Warrior device not found
            }

            public enum IOW_COUNTER : uint
            {
                COUNTER_OFF = 0,
                EDGE_RISING = 1,
                EDGE_FALLING = 2,
                PERIOD = 3,
                GATED_TIME = 4,
                ENCODER = 5,
                PULSEWIDTH = 6
            }

            public enum IOW_REPORTID : byte
            {
                NONE = 0xFF,
                DIGITAL_IO = 0
            }

            /// <summary>
            /// SPECIAL_MODE is the pipe used for every report the campad code reads and writes.
            /// </summary>
            public enum IOW_PIPE : uint
            {
                IO_PINS = 0,
                SPECIAL_MODE = 1
            }

            public enum IOW_PIPEID : uint
            {
                IO_PINS = 0
            }
        }

        namespace Functions
        {
            public class CustomTypes
            {
                // Custom blocking functions
                public delegate uint IowKitFlashWriteData(IntPtr IowKitHandle, byte[] buffer, uint length);

                public delegate uint IowKitFlashReadData(IntPtr IowKitHandle, byte[] buffer, uint length);
            }
        }
    }

    namespace IOWarrior
    {
        using IowKitCs.Enums;
        using IowKitCs.Functions;

        public class Functions
        {
            #region BLOCKING I/O

            // - this command blocks unitl thedesired data has been sent
            //   return csontains the amount of bytes send
            const string IOWKIT_DLL = "IOWKIT.DLL";

            /// <summary>
            /// Returns the number of bytes written; 0 means the write failed.
            /// </summary>
            [System.Runtime.InteropServices.DllImport(IOWKIT_DLL, CallingConvention = CallingConvention.Cdecl)]
            public static extern uint IowKitWrite(IntPtr IowKitHandle, uint numPipe, byte[] buffer, uint length);

            // + this command blocks unitl thedesired data has been read
            //   return contains the amount of bytes read
            [System.Runtime.InteropServices.DllImport(IOWKIT_DLL, CallingConvention = CallingConvention.Cdecl)]
            public static extern uint IowKitRead(IntPtr IowKitHandle, uint numPipe, byte[] buffer, uint length);

            // + this commands writes the initialization pattern to the first 8 bytes in the specified buffer
            [DllImport(IOWKIT_DLL, CallingConvention = CallingConvention.Cdecl)]
            public static extern uint IowKitInitializeReport(byte[] buffer, uint length);

            [DllImport(IOWKIT_DLL, CallingConvention = CallingConvention.Cdecl)]
            public static extern uint IowKitAsyncIoStatus(IntPtr IowKitHandle, byte[] buffer, uint length);

            #endregion



            #region SIMPLE FUNCTION CALLS

            // + returns number of discovered IOWarrior devices
            [DllImport(IOWKIT_DLL, CallingConvention = CallingConvention.Cdecl)]
            public static extern uint IowKitGetNumDevs();

            // + returns device handle at given device possitiion
            [DllImport(IOWKIT_DLL, CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr IowKitGetDeviceHandle(uint iowNum);

            // + sets timeout for blocking I/O in ms, 0 immediately return, -1 disables timeouts
            [DllImport(IOWKIT_DLL, CallingConvention = CallingConvention.Cdecl)]
            public static extern int IowKitSetTimeout(IntPtr IowKitHandle, uint milliseconds);

            // + calling this function aborts blocking read or writes on this interface
            [DllImport(IOWKIT_DLL, CallingConvention = CallingConvention.Cdecl)]
            public static extern int IowKitCancelIo(IntPtr IowKitHandle, uint numPipes);

            // - this function closes a previosly opened interface
            [DllImport(IOWKIT_DLL, CallingConvention = CallingConvention.Cdecl)]
            public static extern void IowKitCloseDevice(IntPtr IowKitHandle);

            #endregion

            #region SIMULTANEOUS READ AND WRITE

            // + performs simultaneous reads and writes
            [DllImport(IOWKIT_DLL, CallingConvention = CallingConvention.Cdecl)]
            public static extern int IowKitReadWriteImmediateData(IntPtr IowKitHandle, uint ulNum, char[] Buffer);

            #endregion

            // + returns the Product Id of the specified IO-Warrior type
            //   0      = No Device found or connected with given device number
            //   0x1500 = IO-Warrior 40
            //   0x1501 = IO-Warrior 24 / IO-Warrior PowerVampire
            //   0x1503 = IO-Warrior 56
            //
            [DllImport(IOWKIT_DLL, CallingConvention = CallingConvention.StdCall)]
            public static extern uint IowKitGetProductId(IntPtr IowKitHandle);


            #region GENERAL I/O

            // - this function opens the IO-Warrior devices and returns a handle to the first one
            [DllImport(IOWKIT_DLL, CallingConvention = CallingConvention.StdCall)]
            public static extern IntPtr IowKitOpenDevice();

            // - this function reads a digital I/O report; returns the amount of bytes read
            public static uint IowKitReadNonBlocking(IntPtr IowKitHandle, uint numPipe, byte[] buffer, uint length)
            {
                // A handle without an entry in AsyncHandleList gets a plain IowKitRead, which
                // blocks until a report arrives or the timeout set with IowKitSetTimeout expires.
                if (!AsyncHandleList.TryGetValue(IowKitHandle, out var asyncHandle))
                    return IowKitRead(IowKitHandle, numPipe, buffer, length);

                // Zeroed buffer the size of the marshaled IOW_OVERLAPPED: five pointer-sized
                // fields, so 40 bytes in a 64-bit process and 20 in a 32-bit one. ref bytes[0]
                // passes its start as the overlapped pointer.
                var bytes = new byte[Marshal.SizeOf(typeof(IOW_OVERLAPPED))];
                // With bWait false, a non-zero result means the pending operation has finished,
                // and only then is a report read into buffer. The returned count is the one
                // GetOverlappedResult reports, not IowKitRead's.
                if (GetOverlappedResult(IowKitHandle, ref bytes[0], out var length2, false) != 0)
                    IowKitRead(IowKitHandle, numPipe, buffer, length);
                else
                    length2 = 0;

                // The entry is removed on both paths, so the next call for this handle takes the
                // blocking path unless an entry is added again.
                AsyncHandleList.Remove(IowKitHandle);

                return length2;
            }
            #endregion


            #region ADVANCED FUNCTION CALLS

            // - reads the serial number of the device
            [DllImport(IOWKIT_DLL, CallingConvention = CallingConvention.Cdecl)]
            public static extern bool IowKitGetSerialNumber(IntPtr IowKitHandle, ref IowKitSerial sn);

            /// <summary>
            /// Overload used by the campad code; the serial comes back as a wide-character string
            /// in the StringBuilder.
            /// </summary>
            [DllImport(IOWKIT_DLL, CallingConvention=CallingConvention.Cdecl)]
            public static extern IOW_ERR IowKitGetSerialNumber(IntPtr IowKitHandle, [System.Runtime.InteropServices.Out][MarshalAs(UnmanagedType.LPWStr)] StringBuilder serial);

            #endregion

            public static Dictionary<IntPtr, Dictionary<uint, uint>> HandleList = new Dictionary<IntPtr, Dictionary<uint, uint>>();

            /// <summary>
            /// Maps a device handle to a pending asynchronous read; IowKitReadNonBlocking chooses
            /// its path by this map.
            /// </summary>
            public static Dictionary<IntPtr, uint> AsyncHandleList = new Dictionary<IntPtr, uint>();

            /// <summary>
            /// Gets last error returned by ReadFile, WriteFile or DeviceIoControl
            /// </summary>
            /// <returns>0 if one of the above functions returned successfully</returns>
            [DllImport("kernel32.dll")]
            public static extern uint GetLastError();


            /// <summary>
            /// Retrieves the results of an overlapped operation on the specified file, named pipe or communications device.
            /// </summary>
            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern int GetOverlappedResult([In] IntPtr IowKitHandle, [In] ref byte lpOverlapped, out uint lpNumberOfBytesTransferred, [In] bool bWait);

            // - this function creates a Windows event object
            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern IntPtr CreateEvent(IntPtr lpEventAttributes, bool bManualReset, bool bInitialState, IntPtr lpName);

            // - this function closes an opened Windows event called by CreateEvent
            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern bool CloseHandle(IntPtr hObject);

            /// <summary>
            /// LayoutKind.Sequential keeps these pointer-sized members in declared order for native
            /// code.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            [UnmanagedName("IOWKIT_OVERLAPPED")]
            public struct Overlapped
            {
                [MarshalAs(UnmanagedType.SysUInt)]
                public IntPtr OffsetLow;

                [MarshalAs(UnmanagedType.SysUInt)]
                public IntPtr OffsetHigh;

                public IntPtr Pointer;
                public IntPtr Event;
            }

            /// <summary>
            /// Only its marshaled size is used, to size the overlapped buffer in
            /// IowKitReadNonBlocking.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            public class IOW_OVERLAPPED
            {
                public IntPtr Internal;
                public IntPtr InternalHigh;
                public IntPtr Offset;
                public IntPtr OffsetHigh;
                public IntPtr hEvent;
            }

            #region CALLBACK FUNCTIONS
            public delegate void IowKitCounterCallback(IntPtr IowKitHandle, uint Counter, uint Timestamp);

            public delegate void IowKitAdcCallback(IntPtr IowKitHandle, ushort[] Value);

            public delegate void IowKitPwmCallback(IntPtr IowKitHandle, ushort[] Value);

            public delegate void IowKitPatternCallback(IntPtr IowKitHandle, ushort ActivePattern);

            public delegate void IowKitSpiCallback(IntPtr IowKitHandle, byte Data);

            public delegate void IowKitI2cCallback(IntPtr IowKitHandle, byte Data);

            public delegate void IowKitUartCallback(IntPtr IowKitHandle, byte Data);

            #endregion
        }
    }

    #region IO-Warrior Data Types
    public struct IowKitSerial
    {
        // 8 character zero terminated IO-Warrior serial number string
        [MarshalAs(UnmanagedType.SysInt)]
        public IntPtr SerialString;
    }

    public class IowKitSerials
    {
        [StructLayout(LayoutKind.Sequential)]
        [UnmanagedName("FACTORIES_SERIAL_NUMBERS")]
        public struct FactorySerialNumbers
        {
            // IO-Warrior serial number string 0000\0000 (1-8)
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (0x10 / sizeof(int)))]
            public ulong[] SerialString;

            public IntPtr SerialMask;
        }
    };


    /// <summary>
    /// IOW_REPORT_SIZE is a mutable static. Every report buffer in the campad code is sized from
    /// it, and InitializeLed writes indexes 0 to 7, so it must stay at least 8.
    /// </summary>
    public class IowKitTypes
    {
        // - this represents an IO-Warrior device
        //
        //   NOTE: product handle is returned by the 'IowKitOpenDevice' function
        //         and should be released by calling the 'IowKitCloseDevice' function
        [StructLayout(LayoutKind.Sequential)]
        [UnmanagedName("IOWKIT_HANDLE")]
        public struct Handle
        {
            public int OsPrivatePropertyOne;
            public int OsPrivatePropertyTwo;
            public int OsPrivatePropertyThree;
            public int OsPrivatePropertyFour;
        }

        // - this represents the Windows specific portion of the 'IowKitGetSilicon' API call
        [StructLayout(LayoutKind.Sequential)]
        [UnmanagedName("IOWKIT_SILICON_PARAMETER_BLOCK")]
        public struct SiliconParameterBlock
        {
            public IntPtr OsPrivatePropertyOne;
        }

        // - this represents the Windows specific portion of the 'IowKitOpenDevice' API call
        [StructLayout(LayoutKind.Sequential)]
        [UnmanagedName("IOWKIT_PARAMETER_BLOCK")]
        public struct ParameterBlock
        {
            public IntPtr DevicePath;
            public int Size;
            public int VendorId;
            public int ProductId;
            public int Serial;
            public IntPtr Version;
            public int DevicePathLen;
            public int VersionLen;
        }

        // - this represents the Windows specific portion of the 'IowKitGetNumDevs' API call
        [StructLayout(LayoutKind.Sequential)]
        [UnmanagedName("IOWKIT_PARAMETER_COUNT_BLOCK")]
        public struct ParameterCountBlock
        {
            public int VendorId;
            public int ProductId;
            public IntPtr Result;
        }

        // - this represents IO-Warrior device handle, returned by
        //   the ''IowKitGetDevHandle" AIP call
        [StructLayout(LayoutKind.Sequential)]
        [UnmanagedName("IOWKIT_OPEN_DEVICE")]
        public struct OpenDevice
        {
            public IntPtr Count;
            public IntPtr Interface;
            public IntPtr Handle;
        }

        // - this represents IO-Warrior version information
        //   returned by the "IowKitGetVersion" API call)
        [StructLayout(LayoutKind.Sequential)]
        public struct IowKitVersion
        {
            public uint libMajor;
            public uint libMinor;
            public uint libBuild;
            public uint drvMajor;
            public uint drvMinor;
            public uint drvBuild;
            public uint Update;
            public uint Lang;
            public IntPtr libID;
            public IntPtr drvID;
            public IntPtr drvDevice;
        }

        // - USB PAYLOAD size IO-Warrior V2

        public static byte IOW_REPORT_SIZE = 8;

        public enum WriteDisposition : uint
        {
            CreateAlways = 0x02
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class SECURITY_ATTRIBUTES
        {
            public uint Length;
            public IntPtr SecurityDescriptor = IntPtr.Zero;
            public bool InheritHandle;
        }
    }

    /// <summary>
    /// Only records the native structure name passed in, in a private field with no accessor.
    /// </summary>
    internal sealed class UnmanagedNameAttribute : Attribute
    {
        private readonly string _name;

        public UnmanagedNameAttribute(string name) => _name = name;
    }
    #endregion
}


namespace Camera_Control_Client {
    /// <summary>
    /// Pairs a display name with a value; the parameterless constructor leaves Name null and Value
    /// at default(T).
    /// </summary>
    public class Option<T>
    {
        public string Name { get; set; }
        public T Value { get; set; }

        public Option() { }

        public Option(string name, T value)
        {
            Name = name;
            Value = value;
        }
    }
}
