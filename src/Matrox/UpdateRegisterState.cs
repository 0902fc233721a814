/*
 * Update status codes stored as unsigned 32-bit values. Unknown is zero, and the others set the
 * top bit.
 */
namespace Matrox
{
    public enum UpdateRegisterState : uint
    {
        Unknown = 0x00,

        Updating = 0x80000000,
        Rebooting = 0x90000000,

        UpdateComplete = 0xC0000000,

        UpdateFailed = 0xE0000000
    }
}
