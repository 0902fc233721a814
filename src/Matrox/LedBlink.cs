/*
 * LED blink modes, with Off as the zero default value.
 */
namespace Matrox
{
    public enum LedBlink
    {
        Off = 0,
        Solid = 1,
        Slow = 2,
        Fast = 3,
    }
}
