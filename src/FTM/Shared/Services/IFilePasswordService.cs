/*
 * Keeps passwords in memory per file name, matched without regard to case. All calls share one
 * lock, so calls from several threads do not overlap; setting null removes the entry.
 */
using System.Collections.Generic;
using System.Security;

namespace FTM.Shared.Services
{
    public interface IFilePasswordService
    {
        void Set(string fileName, SecureString password);
        bool TryGet(string fileName, out SecureString password);
        bool TryRemove(string fileName, out SecureString password);
    }

    public class FilePasswordService : IFilePasswordService
    {
        private readonly Dictionary<string, SecureString> _passwords = new Dictionary<string, SecureString>(System.StringComparer.OrdinalIgnoreCase);

        public void Set(string fileName, SecureString password)
        {
            lock (_passwords)
            {
                if (password == null)
                {
                    _passwords.Remove(fileName);
                }
                else
                {
                    _passwords[fileName] = password;
                }
            }
        }

        public bool TryGet(string fileName, out SecureString password)
        {
            lock (_passwords)
            {
                return _passwords.TryGetValue(fileName, out password);
            }
        }

        public bool TryRemove(string fileName, out SecureString password)
        {
            lock (_passwords)
            {
                // Returns the stored password and removes it in one locked step; a missing name
                // gives false and a null password.
                return _passwords.TryGetValue(fileName, out password) && _passwords.Remove(fileName);
            }
        }
    }
}
