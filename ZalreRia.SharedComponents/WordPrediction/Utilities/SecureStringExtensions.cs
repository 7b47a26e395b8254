using System;
using System.Runtime.InteropServices;
using System.Security;

namespace ZalreRia.SharedComponents.WordPrediction.Utilities
{
    public static class SecureStringExtensions
    {
        public static SecureString AsSecureString(this string text)
        {
            var secure = new SecureString();
            foreach (var c in text)
            {
                secure.AppendChar(c);
            }

            return secure;
        }

        public static string AsString(this SecureString secure)
        {
            var pointer = Marshal.SecureStringToGlobalAllocUnicode(secure);
            try
            {
                return Marshal.PtrToStringUni(pointer);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(pointer);
            }
        }
    }
}
