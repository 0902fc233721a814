/*
 * Keeps a list of upload records behind a lock: the getter hands out a copy, and the setter
 * replaces the stored list with a copy of the given one, so callers never hold the live list.
 * HasEntry searches a fresh copy using the entries' member-wise Equals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace MelvaDex.Device
{
    [DataContract]
    public class UploadJournal
    {
        /// <summary>
        /// To change the journal, read the copy, edit it and assign it back; editing the returned
        /// list alone has no effect.
        /// </summary>
        public List<UploadJournalEntry> JournalEntries
        {
            get
            {
                lock (SyncJournalObject)
                {
                    return new List<UploadJournalEntry>(journalEntries);
                }
            }
            set
            {
                lock (SyncJournalObject)
                {
                    if (value == null)
                    {
                        throw new Exception("List shouldn't be null");
                    }
                    journalEntries = new List<UploadJournalEntry>(value);
                }
            }
        }

        public bool HasEntry(UploadJournalEntry entry)
        {
            return JournalEntries.Any(prop => prop.Equals(entry));
        }

        /// <summary>
        /// This field, not the property, is the member that gets serialized.
        /// </summary>
        [DataMember(IsRequired = true)]
        List<UploadJournalEntry> journalEntries = new List<UploadJournalEntry>();

        /// <summary>
        /// Static, so one lock is shared by every journal instance.
        /// </summary>
        private static readonly object SyncJournalObject = new object();

        public class UploadJournalEntry
        {
            public int EntryNumber { get; set; }
            public string SessionId { get; set; }
            public string Title { get; set; }
            public long TotalSize { get; set; }
            public DateTime? UploadStartTime { get; set; }
            public DateTime? UploadEndTime { get; set; }
            public double UploadSpeed { get; set; }
            public bool HasSucceeded { get; set; }
            public UploadType? UploadType { get; set; }

            /// <summary>
            /// An overload rather than an override of object.Equals. The other entry must be
            /// non-null, and nullable times match when both are null.
            /// </summary>
            public bool Equals(UploadJournalEntry other)
            {
                return (
                    EntryNumber == other.EntryNumber &&
                    SessionId == other.SessionId &&
                    Title == other.Title &&
                    TotalSize == other.TotalSize &&
                    UploadStartTime == other.UploadStartTime &&
                    UploadEndTime == other.UploadEndTime &&
                    UploadSpeed == other.UploadSpeed &&
                    HasSucceeded == other.HasSucceeded &&
                    UploadType == other.UploadType
                    );
            }
        }

        public enum UploadType
        {
            Parallel,
            PostRecording
        }
    }
}
