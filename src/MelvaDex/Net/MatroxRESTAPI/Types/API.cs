/*
 * Defines ServiceStack request and response DTOs for the recorder's device information, login and
 * recording state endpoints. Each request class binds a route and HTTP verb and names its response
 * type through IReturn. Each response carries a ResponseStatus.
 */
using ServiceStack;

namespace MelvaDex.Net.MatroxRESTAPI.Types
{
    public class DeviceInformationResponse
    {
        public string DeviceName { get; set; }
        public string FirmwareVersion { get; set; }
        public string HardwareVersion { get; set; }
        public string DeviceSerialNumber { get; set; }
        /// <summary>
        /// Defaults to 1.0.0 when nothing else assigns it.
        /// </summary>
        public string ApiVersion { get; set; } = "1.0.0";

        public ResponseStatus ResponseStatus { get; set; }
    }

    [Route("/api/recorder/v1/information", "GET")]
    public class DeviceInformationRequest : IReturn<DeviceInformationResponse>
    {
    }

    public class LoginResponse
    {
        public string Hash { get; set; }

        public ResponseStatus ResponseStatus { get; set; }
    }

    [Route("/api/recorder/v1/login", "GET")]
    public class LoginRequest : IReturn<LoginResponse>
    {
    }

    public class CurrentRecordingStateResponse
    {

        public ResponseStatus ResponseStatus { get; set; }
    }

    [Route("/api/recorder/v1/currentrecording/state", "PATCH")]
    public class CurrentRecordingStateRequest : IReturn<CurrentRecordingStateResponse>
    {
        /// <summary>
        /// Nullable, so each of the three flags can be left out of the PATCH body and stays null.
        /// </summary>
        public bool? StartRecording { get; set; }
        public bool? ExtendRecording { get; set; }
        public bool? PauseRecording { get; set; }
    }
}
