/*
 * Defines the response and request for the recorder's status endpoint. The response holds a public
 * id, the current time, a RecorderStatus and the list of recordings. RecorderStatus combines
 * enum-valued connection, NTP, upload and recording states with SSD usage and temperature. The
 * enums are nested, so outside code names them as StatusResponse members. Only RecordingData
 * overrides equality, and it uses the same shift, OR and add hash fold as the input types.
 */
using System;
using ServiceStack;

namespace MelvaDex.Net.MatroxRESTAPI.Types
{

    public class StatusResponse
    {


        public enum NTPStatus
        {
            TimeSynchronized,
            TimeNotSynchronized
        }
        public enum WebConnectionStatus
        {
            Connected,
            NotConfigured,
            NoSiteAccess,
            RecorderRegistrationFailed,
            RecorderConnectionFailed,
            UnexpectedError,
            RTMPBandwidthFailure
        }
        public enum LastUploadStatus
        {
            None,
            Succeeded,
            Resumed,
            Failed,
            MultipleFailures
        }
        public enum CurrentUploadStatus
        {
            Idle,
            Uploading,
            UploadDelayed
        }
        public enum CurrentRecordingState
        {
            Previewing,
            Recording,
            Paused
        }

        public class RecorderStatus
        {
            public WebConnectionStatus WebConnectionStatus { get; set; }
            public NTPStatus NTPStatus { get; set; }
            public CurrentUploadStatus CurrentUploadStatus { get; set; }
            public LastUploadStatus LastUploadStatus { get; set; }
            public CurrentRecordingState CurrentRecordingState { get; set; }
            public long SSDUsage { get; set; }
            public double Temperature { get; set; }
        }

        public string PublicId { get; set; }
        public RecorderStatus Status { get; set; }
        public DateTime CurrentTime { get; set; }

        public class RecordingData
        {
            public string Id { get; set; }
            public string Name { get; set; }
            public DateTime StartTime { get; set; }
            public DateTime EndTime { get; set; }
            public bool IsBroadcast { get; set; }

            public override bool Equals(object obj)
            {
                Boolean val = false;
                if (obj != null && obj is RecordingData)
                {
                    RecordingData data = (RecordingData)obj;
                    // Ids and names use string equality. DateTime.Compare compares ticks only, so
                    // a UTC value and a local value with the same ticks count as equal.
                    val = this.Id.Equals(data.Id) && this.Name.Equals(data.Name) && DateTime.Compare(this.StartTime, data.StartTime) == 0 &&
                        DateTime.Compare(this.EndTime, data.EndTime) == 0 && this.IsBroadcast == data.IsBroadcast;
                }
                return val;
            }

            public override int GetHashCode()
            {
                // Folds the same five fields that Equals checks, in the same order. DateTime
                // hashes depend on ticks too, so records that compare equal get equal hashes.
                int hashcode = this.Id.GetHashCode();
                hashcode = (hashcode << 2 | hashcode >> 30) + this.Name.GetHashCode();
                hashcode = (hashcode << 2 | hashcode >> 30) + this.StartTime.GetHashCode();
                hashcode = (hashcode << 2 | hashcode >> 30) + this.EndTime.GetHashCode();
                hashcode = (hashcode << 2 | hashcode >> 30) + this.IsBroadcast.GetHashCode();
                return hashcode;
            }
        }
        public RecordingData[] Recordings { get; set; }

        public ResponseStatus ResponseStatus { get; set; }
    }

    [Route("/api/recorder/v1/status", "GET")]
    public class StatusRequest : IReturn<StatusResponse>
    {
    }
}
