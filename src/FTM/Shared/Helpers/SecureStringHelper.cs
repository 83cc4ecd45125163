/*
 * Copies a string into a read-only SecureString; null gives an empty one, and the caller owns and
 * disposes the result.
 */
using System.Security;

namespace FTM.Shared.Helpers
{
    public static class SecureStringHelper
    {
        public static SecureString StringToSecureString(string text)
        {
            var secure = new SecureString();
            foreach (var c in text ?? string.Empty)
            {
                secure.AppendChar(c);
            }
            secure.MakeReadOnly();
            return secure;
        }
    }
}
