/*
 * Tests CodeLocker as the licence check uses it: no response code unlocks, and a request code
 * decrypts to a 32-byte block with fixed fields.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using Camera_Control.Classes;
using Zendeza.Common;
using Xunit;

namespace Camera_Control.Tests
{
    /// <summary>
    /// The licence job as UnlockForm runs it. The licence setting is written to the client's .dll.config in the test's output folder.
    /// </summary>
    public class CodeLockerTests
    {
        private const string Version = "1.0.0.0";

        [Fact]
        public void NoCodeUnlocks()
        {
            // A request code built with an 8-byte parameter, which is passed back below as a
            // response.
            string requestCode = new CodeLocker(ZendezaApplicationCode.CameraControlClient, Version).GetCodeToUnlock(new byte[8]);

            Assert.False(new CodeLocker(ZendezaApplicationCode.CameraControlClient, Version, string.Empty).IsUnlocked());
            Assert.False(new CodeLocker(ZendezaApplicationCode.CameraControlClient, Version, "not a code").IsUnlocked());
            Assert.False(new CodeLocker(ZendezaApplicationCode.CameraControlClient, Version, requestCode).IsUnlocked());
        }

        [Fact]
        public void CodeToUnlockHoldsApplicationVersionMacAndParameter()
        {
            CodeLocker codeLocker = new CodeLocker(ZendezaApplicationCode.CameraControlClient, Version);
            byte[] param = { 1, 2, 3, 4, 5, 6, 7, 8 };

            // The parameter must be exactly 8 bytes; 7 bytes gives ArgumentException.
            Assert.Throws<ArgumentException>(() => codeLocker.GetCodeToUnlock(new byte[7]));

            byte[] request = Crypting.DecryptFromStringBase64(codeLocker.GetCodeToUnlock(param), "PLACEHOLDER_KEY0", "PLACEHOLDER_IV00");
            // Needs a network interface whose status is Up, or First throws
            // InvalidOperationException.
            byte[] mac = NetworkInterface.GetAllNetworkInterfaces().First(n => n.OperationalStatus == OperationalStatus.Up).GetPhysicalAddress().GetAddressBytes();

            Assert.Equal(32, request.Length);
            Assert.Equal((short)ZendezaApplicationCode.CameraControlClient, BitConverter.ToInt16(request, 0));
            Assert.Equal(Version.PadRight(16), Encoding.ASCII.GetString(request, 2, 16));
            Assert.Equal(mac, request.Skip(18).Take(6));
            Assert.Equal(param, request.Skip(24));
        }
    }
}
