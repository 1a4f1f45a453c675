/*
 * Protects application features with a license string stored under the "license" app setting in
 * the executable's configuration file. GetCodeToUnlock builds a request by packing the application
 * code, the version text, the MAC address of the first active network interface and eight caller
 * bytes, then encrypting them with the fixed key and IV. IsUnlocked decrypts the stored license
 * with the same key and IV. It accepts the license only when the application code matches this
 * instance and the MAC address matches this machine. Both paths rely on GetMacAddress picking the
 * same interface each time.
 */
using Zendeza.Common;
using NLog;
using System;
using System.Configuration;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;

namespace Camera_Control.Classes {
    /// <summary>
    /// Classe per verifica e sblocco funzionalita applicativo
    /// </summary>
    public class CodeLocker {
        /// <summary>Chiave per criptografia stringa</summary>
        private const string stringKey = "PLACEHOLDER_KEY0";
        /// <summary>Vettore di inizializzazione per criptografia stringa</summary>
        private const string stringIv = "PLACEHOLDER_IV00";

        /// <summary>
        /// Compared with the decrypted license in IsUnlocked and written as two bytes in
        /// GetCodeToUnlock.
        /// </summary>
        private ZendezaApplicationCode _applicationCode;
        private string _applicationVersion;
        internal string UnlockedCode {
            get {
                // Reads the configuration file of the executing assembly. A missing "license" key
                // makes the indexer return null, so reading Value throws, and the catch turns that
                // into an empty string.
                System.Configuration.Configuration configuration = ConfigurationManager.OpenExeConfiguration(Assembly.GetExecutingAssembly().Location);
                try {
                    return configuration.AppSettings.Settings["license"].Value;
                } catch (Exception) { }
                return string.Empty;
            }
            set {
                System.Configuration.Configuration configuration = ConfigurationManager.OpenExeConfiguration(Assembly.GetExecutingAssembly().Location);
                try {
                    // Adds the key on first use and overwrites it afterwards, then saves. A
                    // ConfigurationErrorsException is swallowed, so the value may stay unsaved
                    // with no error reaching the caller.
                    if (configuration.AppSettings.Settings["license"] == null) {
                        configuration.AppSettings.Settings.Add("license", value);
                    } else {
                        configuration.AppSettings.Settings["license"].Value = value;
                    }
                    configuration.Save();
                } catch (ConfigurationErrorsException) {
                }
            }
        }

        /// <summary>Check if Unlocked</summary>
        public bool IsUnlocked() {
            // An absent license gives false without trying to decrypt.
            if (UnlockedCode == string.Empty) {
                return false;
            }

            // decrypt messagge
            byte[] result;
            try {
                // A string that is not valid Base64, or does not decrypt with this key and IV,
                // counts as not unlocked rather than as an error.
                result = Crypting.DecryptFromStringBase64(UnlockedCode, stringKey, stringIv);
            } catch (Exception) {
                return false;
            }

            // estrai indirizzo mac
            byte[] macAddress = GetMacAddress();
            // Unlike a bad license, a missing MAC address or one that is not six bytes throws
            // instead of returning false.
            if (macAddress == null || macAddress.Length != 6) {
                throw new ArgumentException("Mac Address not found or incorrect!");
            }

            // verifica codice di licenza
            ResponseCodeUnlocked rcu = new ResponseCodeUnlocked(result);
            // Only the application code and the MAC address decide the result; SequenceEqual
            // compares the six bytes in order.
            if (rcu.ApplicationCode == _applicationCode && rcu.MacAddress.SequenceEqual(macAddress)) {
                return true;
            }

            // licenza non corretta
            return false;
        }

        private byte[] GetMacAddress() {
            // Takes the first interface that reports Up, in enumeration order, so the result
            // depends on which adapters are active. An interface with an empty physical address
            // yields a zero-length array, which callers reject.
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces()) {
                if (nic.OperationalStatus == OperationalStatus.Up) {
                    return nic.GetPhysicalAddress().GetAddressBytes();
                }
            }
            return null;
        }

        /// <summary>Classe per verifica e sblocco funzionalita applicativo</summary>
        public CodeLocker(ZendezaApplicationCode applicationCode, string applicationVersion) {
            _applicationCode = applicationCode;
            _applicationVersion = applicationVersion;
        }

        /// <summary>Classe per verifica e sblocco funzionalita applicativo</summary>
        internal CodeLocker(ZendezaApplicationCode applicationCode, string applicationVersion, string unlockedCode) {
            _applicationCode = applicationCode;
            _applicationVersion = applicationVersion;

            // Writes the given license to the configuration file during construction.
            UnlockedCode = unlockedCode;
        }

        private readonly string _appSettingsPath = System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "/appsettings.json";

        /// <summary>Return Code To Unlock</summary>
        public string GetCodeToUnlock(byte[] param) {
            // The caller bytes fill the last eight of the 32-byte payload.
            if (param == null || param.Length != 8) {
                throw new ArgumentException($"'{nameof(param)}' must be byte[{8}]");
            }

            // estrai indirizzo mac
            byte[] macAddress = GetMacAddress();
            if (macAddress == null || macAddress.Length != 6) {
                log.Error("Mac Address not found or incorrect!");
                throw new ArgumentException("Mac Address not found or incorrect!");
            }

            // estrai versione software
            var appCode = new byte[2];
            var appVersion = Enumerable.Repeat((byte)0, 16).ToArray();

            // Produces two bytes in the machine's byte order, low byte first on little-endian
            // hardware.
            appCode = BitConverter.GetBytes((short)_applicationCode);

            if (_applicationVersion == null) {
                throw new ArgumentNullException("ApplicationVersion");
            }

            // Pads with spaces or cuts to exactly 16 ASCII characters: "1.2" gains 13 trailing
            // spaces, and a 19-character version keeps only its first 16.
            appVersion = System.Text.Encoding.ASCII.GetBytes(_applicationVersion.PadRight(16).Substring(0, 16));

            // crea byte array da criptare
            var inputArray = new byte[appCode.Length + appVersion.Length + macAddress.Length + param.Length];

            // The payload is 2+16+6+8 = 32 bytes: application code at offset 0, version at 2, MAC
            // address at 18 and caller bytes at 24.
            Buffer.BlockCopy(appCode, 0, inputArray, 0, appCode.Length);
            Buffer.BlockCopy(appVersion, 0, inputArray, appCode.Length, appVersion.Length);
            Buffer.BlockCopy(macAddress, 0, inputArray, appCode.Length + appVersion.Length, macAddress.Length);
            Buffer.BlockCopy(param, 0, inputArray,  appCode.Length + appVersion.Length + macAddress.Length, param.Length);

            // encrypt data
            return Crypting.EncryptToStringBase64(inputArray, stringKey, stringIv);
        }

        /// <summary>Logger</summary>
        private static readonly NLog.ILogger log = NLog.LogManager.GetCurrentClassLogger();
    }
}
