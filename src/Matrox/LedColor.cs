/*
 * LED colours; Off is zero and Amber is the highest value.
 */
namespace Matrox
{
    public enum LedColor
    {
        Off = 0,
        Green = 1,
        Red = 2,
        Amber = 3
    }
}
