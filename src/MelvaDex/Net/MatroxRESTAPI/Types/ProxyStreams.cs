/*
 * Defines the response that lists the recorder's proxy stream URIs under RtspStreams, and the GET
 * request that returns it. Each URI is marked as primary or not.
 */
using ServiceStack;

namespace MelvaDex.Net.MatroxRESTAPI.Types
{
    public class ProxyStreams
    {
        public class UriDesc
        {
            public bool IsPrimary { get; set; }
            public string Uri { get; set; }
        }
        public UriDesc[] Uris { get; set; }
    }

    public class ProxyStreamsResponse
    {
        public ProxyStreams RtspStreams { get; set; }

        public ResponseStatus ResponseStatus { get; set; }
    }
    [Route("/api/recorder/v1/proxystreams", "GET")]
    public class ProxyStreamsRequest : IReturn<ProxyStreamsResponse>
    {
    }
}
