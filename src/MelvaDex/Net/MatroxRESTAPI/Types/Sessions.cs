/*
 * Defines the response for the SSD sessions endpoint and its plain GET request. Each session gives
 * an id, a title, a total size and its media files with names and sizes. It also gives a count of
 * unsuccessful uploads and whether an upload is in progress.
 */
using ServiceStack;

namespace MelvaDex.Net.MatroxRESTAPI.Types
{
    public class SessionResponse
    {
        public class SessionData
        {
            public string Id { get; set; }
            public string Title { get; set; }
            public long TotalSize { get; set; }
            public MediaData[] MediaFiles { get; set; }
            public int NbOfUnsuccessfulUploads { get; set; }
            public bool IsBeingUploaded { get; set; }
        }
        public class MediaData
        {
            public string FileName { get; set; }
            public long Size { get; set; }
        }
        public SessionData[] Sessions { get; set; }

        public ResponseStatus ResponseStatus { get; set; }
    }

    [Route("/api/recorder/v1/ssd/sessions", "GET")]
    public class SessionRequest : IReturn<SessionResponse>
    {
    }
}
