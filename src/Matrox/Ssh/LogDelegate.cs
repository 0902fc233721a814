/*
 * Declares a callback type that receives one log message string.
 */
namespace Matrox.Ssh
{
    public delegate void LogDelegate(string message);
}
