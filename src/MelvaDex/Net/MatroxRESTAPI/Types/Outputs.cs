/*
 * Defines the response for the recorder's outputs endpoint and its GET request. The response holds
 * a DisplayPort with its active flag, Resolution and preview mode string, and a headphone
 * connection flag.
 */
using ServiceStack;

namespace MelvaDex.Net.MatroxRESTAPI.Types
{
    public class DisplayPort
    {
        public bool IsActive { get; set; }
        public Resolution Resolution { get; set; }
        public string PreviewMode { get; set; }
    }

    public class Headphone
    {
        public bool IsConnected { get; set; }
    }

    public class OutputsResponse
    {
        public DisplayPort DisplayPort { get; set; }
        public Headphone Headphone { get; set; }

        public ResponseStatus ResponseStatus { get; set; }
    }
    [Route("/api/recorder/v1/outputs", "GET")]
    public class OutputsRequest : IReturn<OutputsResponse>
    {
    }
}
