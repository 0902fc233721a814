namespace MelvaDex.Configure.TestCodeTypes
{
    /// <summary>
    /// Failures that a test configuration asks the recorder's REST adapter to simulate.
    /// </summary>
    public enum UCSRestAdapterFailure
    {
        None
    }
}
