namespace Utilities.Internal.Shared
{
    public enum ADPasswordReplacementValidationResult
    {
        Success,
        Failure,
        UnsupportedData
    }
}
