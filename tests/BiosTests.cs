using System;
using System.IO;
using Xunit;

namespace com.hp.siam.Tests
{
    /// <summary>
    /// Reads the settings of the WMI stand-in's data; changes run in a working folder of their own.
    /// </summary>
    public class BiosTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this captures the working folder
        /// before the constructor changes it.
        /// </summary>
        private string m_sPreviousFolder = Environment.CurrentDirectory;
        /// <summary>
        /// The "N" format gives 32 hex digits with no dashes, so each test instance gets a folder
        /// name of its own.
        /// </summary>
        private string m_sFolder = Path.Combine(Path.GetTempPath(), "siam-bios-" + Guid.NewGuid().ToString("N"));

        public BiosTests()
        {
            Directory.CreateDirectory(m_sFolder);
            Environment.CurrentDirectory = m_sFolder;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = m_sPreviousFolder;
            // Deleting recursively also removes the tool files that PutUnsignedFile placed.
            Directory.Delete(m_sFolder, true);
        }

        /// <summary>
        /// The text begins with "MZ" but carries no Authenticode signature, so a signature check
        /// such as CheckIfSignedByHP gives false for it.
        /// </summary>
        private void PutUnsignedFile(string sRelativePath)
        {
            string sPath = Path.Combine(m_sFolder, sRelativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(sPath));
            File.WriteAllText(sPath, "MZ not signed");
        }

        [Fact]
        public void EachOverloadReadsASettingOfItsClass()
        {
            string sValue;
            int iValue;
            string[] asValues;
            int iSubcode;
            string sSubcodeInfo;
            object oValue;
            string sClass;

            // The type of the out argument picks the overload, and each of the two-argument
            // overloads accepts only settings of its own kind: a string, an integer or a list.
            Assert.Equal(ItemDispositionCode.Success, State.wmi.GetBiosSettingValue("Asset Tracking Number", out sValue));
            Assert.Equal("ASSET-0042", sValue);
            Assert.Equal(ItemDispositionCode.Success, State.wmi.GetBiosSettingValue("Wake On LAN", out sValue));
            Assert.Equal("Boot to Hard Drive", sValue);
            Assert.Equal(ItemDispositionCode.Success, State.wmi.GetBiosSettingValue("POST Delay (in seconds)", out iValue));
            Assert.Equal(5, iValue);
            Assert.Equal(ItemDispositionCode.Success, State.wmi.GetBiosSettingValue("UEFI Boot Order", out asValues));
            Assert.Equal(new[] { "HDD:M.2:1", "USB:1", "NETWORK IPV4:EMBEDDED:1" }, asValues);
            // Unlike the two-argument string overload, which refuses an integer setting, this one
            // gives the integer as its text ("5") with subcode 0.
            Assert.Equal(ItemDispositionCode.Success, State.wmi.GetBiosSettingValue("POST Delay (in seconds)", out sValue, out iSubcode, out sSubcodeInfo));
            Assert.Equal("5", sValue);
            Assert.Equal(0, iSubcode);
            Assert.Equal("Operation succeeded.", sSubcodeInfo);
            // The class is the WMI class that the setting was found in; the password setting's
            // value reads as an empty string.
            Assert.Equal(ItemDispositionCode.Success, State.wmi.GetBiosSettingValueAndClass("Setup Password", out oValue, out sClass));
            Assert.Equal("HPBIOS_BIOSPassword", sClass);
            Assert.Equal("", oValue);
        }

        [Fact]
        public void UnknownNamesWrongOverloadsAndBadQueriesFail()
        {
            string sValue;
            int iValue;
            string[] asValues;
            int iSubcode;
            string sSubcodeInfo;

            // Subcodes tell failures apart: -1 for a name that is not found, -2 for a setting of
            // the wrong kind for the overload, and -6 for a query that WMI itself rejects.
            Assert.Equal(ItemDispositionCode.FailedItemNotKnown, State.wmi.GetBiosSettingValue("No Such Setting", out sValue, out iSubcode, out sSubcodeInfo));
            Assert.Equal(-1, iSubcode);
            Assert.Equal(ItemDispositionCode.FailedItemNotKnown, State.wmi.GetBiosSettingValue("No Such Setting", out asValues));

            // The string overload refuses the list setting, just as the list overload refuses a
            // string setting.
            Assert.Equal(ItemDispositionCode.FailedIncorrectType, State.wmi.GetBiosSettingValue("UEFI Boot Order", out sValue, out iSubcode, out sSubcodeInfo));
            Assert.Equal(-2, iSubcode);
            Assert.Equal(ItemDispositionCode.FailedIncorrectType, State.wmi.GetBiosSettingValue("POST Delay (in seconds)", out sValue));
            Assert.Equal(ItemDispositionCode.FailedIncorrectType, State.wmi.GetBiosSettingValue("Wake On LAN", out iValue));
            Assert.Equal(ItemDispositionCode.FailedIncorrectType, State.wmi.GetBiosSettingValue("Wake On LAN", out asValues));

            // A quote breaks the WMI query, which WMI reports as an exception.
            Assert.Equal(ItemDispositionCode.FailedSystemError, State.wmi.GetBiosSettingValue("Wake'On", out sValue, out iSubcode, out sSubcodeInfo));
            Assert.Equal(-6, iSubcode);
        }

        [Fact]
        public void ChangesNeedTheConfigurationToolAndItsSignature()
        {
            int iSubcode;
            string sSubcodeInfo;

            // With no BCU\BiosConfigUtility.exe in the working folder, every change fails with
            // subcode -4, both for setting values and for passwords.
            Assert.Equal(ItemDispositionCode.FailedSystemError, State.wmi.SetBiosSettingValue("Asset Tracking Number", "A-1", out iSubcode, out sSubcodeInfo));
            Assert.Equal(-4, iSubcode);
            Assert.Equal(ItemDispositionCode.FailedSystemError, State.wmi.SetBiosPassword("Setup Password", "bmV3", out iSubcode, out sSubcodeInfo));
            Assert.Equal(-4, iSubcode);
            // The overloads without out parameters give only the disposition.
            Assert.Equal(ItemDispositionCode.FailedSystemError, State.wmi.SetBiosSettingValue("POST Delay (in seconds)", 3));

            // The tool now exists, so the failure moves on from subcode -4 to the signature check.
            PutUnsignedFile(Path.Combine("BCU", "BiosConfigUtility.exe"));

            Assert.Equal(ItemDispositionCode.FailedSystemError, State.wmi.SetBiosSettingValue("Asset Tracking Number", "A-1", out iSubcode, out sSubcodeInfo));
            Assert.Equal(-5, iSubcode);
            // The subcode text begins with the subcode number itself.
            Assert.Equal("-5 BiosConfigUtility is not validly signed by HP", sSubcodeInfo);
            Assert.Equal(ItemDispositionCode.FailedSystemError, State.wmi.SetBiosPassword("Setup Password", "bmV3", out iSubcode, out sSubcodeInfo));
            Assert.Equal(-5, iSubcode);
            Assert.Equal(ItemDispositionCode.FailedSystemError, State.wmi.SetBiosSettingValue("UEFI Boot Order", new[] { "USB:1", "HDD:M.2:1" }));
            Assert.Equal(ItemDispositionCode.FailedSystemError, State.wmi.SetBiosSettingValue("Asset Tracking Number", "A-1"));
        }

        [Fact]
        public void AQuoteInANameOrValueStartsNothing()
        {
            int iSubcode;
            string sSubcodeInfo;
            PutUnsignedFile(Path.Combine("BCU", "BiosConfigUtility.exe"));

            // Even with the unsigned tool in place, the result is FailedOther with subcode 21
            // rather than -5, so a quote in the value is refused before the signature check.
            Assert.Equal(ItemDispositionCode.FailedOther, State.wmi.SetBiosSettingValue("Asset Tracking Number", "A\" /other", out iSubcode, out sSubcodeInfo));
            Assert.Equal(21, iSubcode);
            Assert.Equal(ItemDispositionCode.FailedOther, State.wmi.SetBiosSettingValue("Asset\"", "A-1"));
        }

        [Fact]
        public void TpmFirmwareNeedsASignedTpmConfig()
        {
            // With no TPMConfig tool in the working folder, the update returns -104.
            Assert.Equal(-104, State.tpm.UpdateTPMFirmware("fw.bin"));

            // The tool name follows the operating system's bitness, so the test places whichever
            // file the current system would look for.
            PutUnsignedFile(Environment.Is64BitOperatingSystem ? "TPMConfig64.exe" : "TPMConfig.exe");

            // The tool is now found but unsigned, so the result moves on from -104 to -105.
            Assert.Equal(-105, State.tpm.UpdateTPMFirmware("fw.bin"));
        }
    }
}
