/*
 * Outcomes an update run can report, ranging from not required and success through resumable
 * states to errors. The values are fixed explicitly from 0 to 12.
 */
namespace Matrox
{
    public enum UpdateReturnState
    {
        UpdateNotRequired = 0,
        Success = 1,
        AbortedComponentUpdateFailed = 2,
        CanContinueUpdate = 3,
        RequiresRestartToContinue = 4,
        MissingSourceFiles = 5,
        DeviceCannotBeUpdated = 6,
        ErrorCommunicationFailed = 7,
        ErrorUpdateCannotComplete = 8,
        ErrorAuthenticationFailed = 9,
        ErrorLocked = 10,
        DeviceIsWindows = 11,
        ErrorValidation = 12
    }
}
