// Downloading media of source citations from the online record service.
using System;
using System.IO;
using System.Net;
using FTM.Shared;

namespace FTM.Services
{
    public enum Location
    {
        GetMediaBinary
    }

    public class Endpoint
    {
        public Endpoint(string location, string method, string contentType)
        {
            Location = location;
            Method = method;
            ContentType = contentType;
        }

        public string Location { get; }
        public string Method { get; }
        public string ContentType { get; }
    }

    public interface ILocatorService
    {
        void GetEndpoints(Location location, byte[] request, Action<bool, Endpoint[]> callback);
    }

    public class LocatorService : ILocatorService
    {
        /// <summary>
        /// GetEndpoints ignores the location and request and calls the callback right away with
        /// false and no endpoints, so it always reports failure.
        /// </summary>
        public void GetEndpoints(Location location, byte[] request, Action<bool, Endpoint[]> callback) => callback(false, null);
    }

    public interface DownloadMediaServiceProvider
    {
        void FetchMediaAtURL(string url, Action<HttpWebResponse, Stream> action);
    }

    public class DownloadMediaHelper
    {
        public event EventHandler<EventArgs<int>> ProgressChanged;

        public DownloadMediaServiceProvider ServiceProvider { get; set; }

        public bool Cancelling { get; set; }

        /// <summary>
        /// Returns null when there is no service provider or the endpoint has no location. The
        /// returned path comes from the callback, and it is read as soon as FetchMediaAtURL
        /// returns, so a provider that calls back later leaves the result null.
        /// </summary>
        public string DownloadImage(Endpoint endpoint, string path, ILocatorService locator)
        {
            if (ServiceProvider == null || string.IsNullOrEmpty(endpoint?.Location))
            {
                return null;
            }
            string result = null;
            ServiceProvider.FetchMediaAtURL(endpoint.Location, (response, stream) =>
            {
                // Any content type containing "png" gives ".png". Anything else, including a
                // missing response, gives ".jpg". For example, path "img" with "image/png" becomes
                // "img.png".
                var ext = (response?.ContentType ?? string.Empty).Contains("png") ? ".png" : ".jpg";
                result = path + ext;
                // Total is -1 when the length is unknown. Progress is then reported only by the
                // final 100 event.
                long total = response?.ContentLength ?? -1, done = 0;
                using (var file = File.Create(result))
                {
                    var buffer = new byte[65536];
                    int n;
                    // Cancelling is checked before each read, so setting it stops the copy after
                    // the current chunk and leaves a partial file for the check below.
                    while (!Cancelling && (n = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        file.Write(buffer, 0, n);
                        done += n;
                        if (total > 0)
                        {
                            // The percentage is capped at 99 so that only the end reports 100. For
                            // example, 32768 of 65536 bytes gives 50. The product is computed as a
                            // long.
                            ProgressChanged?.Invoke(this, new EventArgs<int>((int)Math.Min(99, done * 100 / total)));
                        }
                    }
                }
                // Raised even when the copy was cancelled or the stream was empty.
                ProgressChanged?.Invoke(this, new EventArgs<int>(100));
            });
            // A cancelled download deletes its partial file and returns null rather than the path.
            if (Cancelling && result != null)
            {
                FileUtils.Delete(result);
                return null;
            }
            return result;
        }
    }
}
