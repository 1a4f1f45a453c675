using System;
using Camera_Control_Client.IOWarrior;
using Xunit;

namespace Camera_Control.Tests
{
    /// <summary>
    /// The IO-Warrior campad read as the key readers call it.
    /// </summary>
    public class IOWarriorTests
    {
        [Fact]
        public void NonBlockingReadOfAnAsyncHandleHandsAnOverlappedBufferToTheSystem()
        {
            IntPtr handle = new IntPtr(4711);
            // The handle is never opened; only its entry in AsyncHandleList makes the read take
            // the overlapped path.
            Functions.AsyncHandleList[handle] = 0;

            try
            {
                // Where kernel32 is missing the call ends at its loading, not at the buffer that it is handed.
                Exception ex = Record.Exception(() => Functions.IowKitReadNonBlocking(handle, 1, new byte[8], 8));

                // Only an IndexOutOfRangeException fails the test. No exception, or a load or
                // system error, passes.
                Assert.IsNotType<IndexOutOfRangeException>(ex);
            }
            finally
            {
                Functions.AsyncHandleList.Remove(handle);
            }
        }
    }
}
