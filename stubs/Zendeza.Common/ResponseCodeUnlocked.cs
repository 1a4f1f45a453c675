// Stand-in for the maker's Zendeza.Common.ResponseCodeUnlocked (the decrypted licence
// response). The maker's response format is not held by this project, so, like a
// licence server's stand-in, this one REFUSES every code: it reads the application code
// from the first two bytes (Int16 little-endian, as CodeLocker.GetCodeToUnlock writes
// it), but MacAddress is always empty, so CodeLocker.IsUnlocked() is false for any code.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;

namespace Zendeza.Common
{
    public class ResponseCodeUnlocked
    {
        public ZendezaApplicationCode ApplicationCode { get; }

        /// <summary>Always empty: no licence is ever accepted.</summary>
        public IEnumerable<byte> MacAddress { get; }

        public ResponseCodeUnlocked(byte[] decrypted)
        {
            if (decrypted != null && decrypted.Length >= 2)
            {
                ApplicationCode = (ZendezaApplicationCode)BinaryPrimitives.ReadInt16LittleEndian(decrypted);
            }
            MacAddress = Array.Empty<byte>();
        }
    }
}
