/*
 * Checks WinRegistry's write, read and delete on a uniquely named HKLM key. A missing value reads
 * as null, and a delete gives -1 both when the value is already gone and when the whole key is
 * gone. It also checks that Wipe.WipeFile removes a read-only file and leaves nothing else in its
 * folder.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace com.hp.siam.Tests
{
    public class RegistryWipeTests
    {
        [Fact]
        public void DeleteRemovesAValueAndFailsOnAMissingKey()
        {
            string sKeyPath = @"SOFTWARE\HP\SIAM\Test-" + Guid.NewGuid().ToString("N");
            try
            {
                Assert.Equal(0, WinRegistry.Write<string>(RegistryHive.LocalMachine, sKeyPath, "Name", "value"));
                Assert.Equal("value", WinRegistry.Read(RegistryHive.LocalMachine, sKeyPath, "Name"));

                Assert.Equal(0, WinRegistry.Delete(RegistryHive.LocalMachine, sKeyPath, "Name"));
                Assert.Null(WinRegistry.Read(RegistryHive.LocalMachine, sKeyPath, "Name"));
                // Deleting the same value a second time gives -1 rather than 0.
                Assert.Equal(-1, WinRegistry.Delete(RegistryHive.LocalMachine, sKeyPath, "Name"));
            }
            finally
            {
                // Passing false keeps the cleanup from throwing if the key was never created.
                Registry.LocalMachine.DeleteSubKeyTree(sKeyPath, false);
            }
            Assert.Equal(-1, WinRegistry.Delete(RegistryHive.LocalMachine, sKeyPath, "Name"));
        }

        [Fact]
        public void WipeFileRemovesTheFile()
        {
            string sFolder = Path.Combine(Path.GetTempPath(), "siam-wipe-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(sFolder);
            string sFile = Path.Combine(sFolder, "secret.bin");
            File.WriteAllBytes(sFile, new byte[1000]);
            // The file is made read-only, and the test still expects it to be gone.
            File.SetAttributes(sFile, FileAttributes.ReadOnly);

            Wipe.WipeFile(sFile, 3);

            // Checking for no entries at all also catches any other file left behind in the
            // folder, not only the original name.
            Assert.Empty(Directory.GetFileSystemEntries(sFolder));
            Directory.Delete(sFolder);
        }
    }
}
