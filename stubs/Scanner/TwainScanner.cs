// Stands in for the TWAIN scanner binding: a moment after ScanImage it "scans" by copying the image file named by FTM_SCANNER_IMAGE.
using System;
using System.IO;

namespace WIALib
{
    public class TwainScanner : IDisposable
    {
        public const string ImageSetting = "FTM_SCANNER_IMAGE";

        public delegate void ImageScanned(string filePath, bool hasError);

        public delegate void ScanCompete();

        public enum ImageType
        {
            Jpg
        }

        public event ImageScanned OnImageScanned;
        public event ScanCompete OnScanCompete;

        public static string GetTempFile(ImageType type)
        {
            return Path.Combine(Path.GetTempPath(), "scan_" + Guid.NewGuid().ToString("N") + "." + type.ToString().ToLowerInvariant());
        }

        private System.Windows.Forms.Timer pending;

        public void ScanImage(IntPtr parentWindow)
        {
            pending = new System.Windows.Forms.Timer { Interval = 1000 };
            pending.Tick += (s, e) =>
            {
                Dispose();
                Scan();
            };
            pending.Start();
        }

        private void Scan()
        {
            string source = Environment.GetEnvironmentVariable(ImageSetting);
            if (string.IsNullOrEmpty(source) || !File.Exists(source))
            {
                OnImageScanned?.Invoke("No scanner is connected.", true);
            }
            else
            {
                string target = Path.ChangeExtension(GetTempFile(ImageType.Jpg), Path.GetExtension(source));
                try
                {
                    File.Copy(source, target);
                    OnImageScanned?.Invoke(target, false);
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    OnImageScanned?.Invoke(ex.Message, true);
                }
            }
            OnScanCompete?.Invoke();
        }

        public void Dispose()
        {
            pending?.Dispose();
            pending = null;
        }
    }
}
