/*
 * Covers module startup: building the exit list, creating and removing the module lock, and
 * reading integer settings from an ini file next to the test binary.
 */
using System;
using System.IO;
using Xunit;

public unsafe class StartupTests
{
    [Fact]
    public void ExitListIsCreatedUnderTheModuleLock()
    {
        Assert.Equal(1, Module1._initatexit_m());
        Assert.True(Module1.IsLockCreated());
        Assert.True(Module1.__onexitbegin_m != null && Module1.__onexitend_m == Module1.__onexitbegin_m);
        // A fresh exit list is allocated with a size of 32, and its begin and end pointers start
        // equal, so the list is empty.
        Assert.Equal(32u, Module1.__exit_list_size);
        Assert.True(Module1.TryEnterLock() && Module1.TryExitLock());

        Module1.UninitializeLock();
        Assert.False(Module1.IsLockCreated());
        // Once the lock is removed, entering it fails.
        Assert.False(Module1.TryEnterLock());
    }

    [Fact]
    public void ConfigIntComesFromTheSettingsFile()
    {
        string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BaseServices.ini");
        // The file is written to the base directory, where GetConfigInt reads it. The key is
        // written with spaces around '=' and is still found.
        File.WriteAllText(path, "Other=1\nMaxStreams = 5\n");
        try
        {
            Assert.Equal(5, Module1.GetConfigInt((ATL.CString*)Native.Str("MaxStreams")));
            // A key missing from the file reads as 0.
            Assert.Equal(0, Module1.GetConfigInt((ATL.CString*)Native.Str("Missing")));
        }
        finally
        {
            File.Delete(path);
        }
    }
}
