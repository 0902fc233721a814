/*
 * Defines the request and response for the upload journal endpoint. The request carries a
 * LastJournalEntryNumber. The response returns a list of UploadJournalEntry items, imported from
 * MelvaDex.Device.UploadJournal, together with its own LastJournalEntryNumber.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using ServiceStack;
using static MelvaDex.Device.UploadJournal;

namespace MelvaDex.Net.MatroxRESTAPI.Types
{
    public class UploadJournalResponse
    {
        public List<UploadJournalEntry> UploadJournalEntries { get; set; }
        public int LastJournalEntryNumber { get; set; }

        public ResponseStatus ResponseStatus { get; set; }
    }

    [Route("/api/recorder/v1/uploadjournal", "GET")]
    public class UploadJournalRequest : IReturn<UploadJournalResponse>
    {
        public int LastJournalEntryNumber { get; set; }
    }
}
