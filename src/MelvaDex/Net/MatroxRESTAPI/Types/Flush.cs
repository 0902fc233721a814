/*
 * Defines the DTO pair for the recorder's flush endpoint, sent as a PUT with no fields.
 */
using ServiceStack;

namespace MelvaDex.Net.MatroxRESTAPI.Types
{
    public class FlushResponse
    {
        public ResponseStatus ResponseStatus { get; set; }
    }

    [Route("/api/recorder/v1/flush", "PUT")]
    public class FlushRequest : IReturn<FlushResponse>
    {
    }
}
