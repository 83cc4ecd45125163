// Stands in for the web-service client: there is no connection, so every request fails.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace WebServiceProxies.API3.ServiceProvider
{
    public class GetSearchRecordsProvider
    {
        private readonly List<string> _gids = new List<string>();

        public void AddGid(string gid)
        {
            _gids.Add(gid);
        }

        public string SendRequest()
        {
            throw new WebException("Not connected.", WebExceptionStatus.ConnectFailure);
        }
    }

    public class GetMediaByURLProvider
    {
        private readonly string _url;

        public GetMediaByURLProvider(string url)
        {
            _url = url;
        }

        public void FetchMediaWithAction(Action<HttpWebResponse, Stream> action)
        {
            throw new WebException("Not connected: " + _url, WebExceptionStatus.ConnectFailure);
        }
    }
}
