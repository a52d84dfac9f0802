using System.Security.Cryptography;
using System.Web;
using Dranero.SourceSharp.Security;

namespace Records
{
    public partial class CryptoKeys
    {
        /// <summary>
        /// This is not a real secret key! Never initialize a key in your application!
        /// Store the key in a secured place.
        /// </summary>
        public static byte[] KeyBytes = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        /// <summary>
        /// Both check-in methods forward to this validator, so it must be set before either is
        /// called.
        /// </summary>
        public CryptoKeys()
        {
            _validator = new LicenseValidator();
        }
    }
}
