/*
 * Callbacks for reporting update progress as a percentage with text, and for logging.
 */
namespace Matrox
{
    public delegate void UpdateDelegate(int percentComplete, string message);
    public delegate void LogDelegate(string message);
}
