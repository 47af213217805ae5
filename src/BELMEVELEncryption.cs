using System;
using System.Security.Cryptography;
using System.Text;

namespace BELMEVEL.Analytics.Utilities
{
    /// <summary>
    /// Decrypts the stored passwords: Base64 text protected by Windows data protection for the
    /// local machine.
    /// </summary>
    public class BELMEVELEncryption
    {
        public string DecryptString(string EncryptedText)
        {
            byte[] clear = ProtectedData.Unprotect(Convert.FromBase64String(EncryptedText), null, DataProtectionScope.LocalMachine);
            return Encoding.UTF8.GetString(clear);
        }
    }
}
