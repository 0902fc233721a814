/*
 * Bit flags that select update options. Each named option is a distinct power of two, so options
 * combine with bitwise OR, and Default (zero) selects none.
 */
using System;

namespace Matrox
{
    [Flags]
    public enum UpdateParameters
    {
        Default = 0x00,

        UpdateAllSelectedComponents = 1,
        SetCurrentDateTime = 2,
        ExtraLogging = 4,
        ForceParFileUpdate = 8,
        ResetConfigurationSettings = 16,
        ProductionUpdate = 32,
        BackupDuringDetection = 64,
        SetBrand = 128,
        TestTools = 256,
        NotifyUsbBeforeReboot = 512,
        DoNothing = 1024,
        SuppressFinalReboot = 2048,
        ConfigRestore = 4096,
        CloudUpdate = 8192 //  1024 * 8
    }
}
