// Addresses of the online record service.
using System;

namespace TaldaTor.Shared.LocationConfiguration
{
    public class LocationProvider
    {
        /// <summary>
        /// One shared instance. BaseUri can be set, and a change affects every caller.
        /// </summary>
        public static LocationProvider Current { get; } = new LocationProvider();

        public Uri BaseUri { get; set; } = new Uri("https://localhost/");

        /// <summary>
        /// Both parts are escaped, and null counts as empty. For example, method "get" and id "a b"
        /// give media/get/a%20b resolved against BaseUri.
        /// </summary>
        public Uri GetGetMediaURL(string method, string imageId) => new Uri(BaseUri, $"media/{Uri.EscapeDataString(method ?? string.Empty)}/{Uri.EscapeDataString(imageId ?? string.Empty)}");
    }
}
