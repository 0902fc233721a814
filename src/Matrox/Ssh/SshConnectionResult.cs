/*
 * SSH operation outcomes. Success is zero and every other state is negative, so callers can test
 * the sign.
 */
namespace Matrox.Ssh
{
    public enum SshConnectionResult
    {
        NotAttempted = -8,
        NoConnection = -7,
        InvalidUserOrPassword = -6,
        FailedUnknownReason = -5,
        ConnectionLost = -4,
        InvalidParameter = -3,
        FileNotCopied = -2,
        FileCopyInProgress = -1,
        Success = 0
    }
}
