/*
 * Flashes TPM firmware by running an external TPMConfig utility in a hidden process and returning
 * its exit code, or a negative INTERNAL_ERRROR value when it stops early. GetTpmConfigPath picks
 * the utility's file name by OS bitness and searches two Program Files install folders, then the
 * working directory. UpdateTPMFirmware checks the utility's signature, writes the BAP bytes from
 * State.wmi.EncodedBap to a random temp file, and checks the firmware file's signature. It then
 * runs the utility and wipes the temp file in a finally block.
 */
using System;
using System.IO;
using System.Xml.Schema;

using System.Diagnostics;
using System.Security.Principal;

using System.Management;
using Microsoft.Win32;
using System.Security.Cryptography;

using com.hp.siam.core;

namespace com.hp.siam
{
    public class TpmFirmware
    {
        public enum INTERNAL_ERRROR : int {
            MissingTPMConfig        = -104,
            UnsignedTPMConfig       = -105,
            UnsignedTPMFirmware     = -106
        }

        const string TPMCONFIG_EXE          = "TPMConfig.exe";
        const string TPMCONFIG64_EXE        = "TPMConfig64.exe";
        const string TPMCONFIG_EXE_IN_MIK   = "\\HP\\HP MIK Client\\TPMConfig.exe";
        const string TPMCONFIG64_EXE_IN_MIK = "\\HP\\HP MIK Client\\TPMConfig64.exe";

        /// <summary>
        /// The order of the steps decides which error code a failure gives. Exceptions from
        /// decoding, file writes or Process.Start are not caught here and reach the caller, but the
        /// finally block still wipes a BAP file that has already been named.
        /// </summary>
        public int UpdateTPMFirmware (string sFirmwareFile)
        {
            State.logger.tracein("sFirmwareFile = '{0}'", sFirmwareFile);
            int iRet = 0;
            string sFileBAP = "";
            try
            {
                string sTPM_configPath  = GetTpmConfigPath();
                State.logger.verbose("UpdateTPMFirmware(), sTpmConfigPath='{0}'", sTPM_configPath);
                if (!string.IsNullOrEmpty(sTPM_configPath))
                {
                    if (ValidateSignature.CheckIfSignedByHP(sTPM_configPath))
                    {
                        // Convert.FromBase64String throws on a null or malformed EncodedBap; at
                        // that point sFileBAP is still empty, so the finally block has nothing to
                        // wipe.
                        byte[] bap_bytes = System.Convert.FromBase64String(State.wmi.EncodedBap);
    
                        // GetTempPath ends with a separator, and removing it keeps the join below
                        // from producing a doubled backslash.
                        string sFolderTemp = System.IO.Path.GetTempPath().TrimEnd(System.IO.Path.DirectorySeparatorChar);
                        if (!System.IO.Directory.Exists(sFolderTemp))
                        {
                                System.IO.Directory.CreateDirectory(sFolderTemp);      //create temp folder if does not exists
                        }

                        // GetRandomFileName only makes a name and creates no file; WriteAllBytes
                        // creates the file, or overwrites one of that name.
                        sFileBAP =  sFolderTemp + "\\" + System.IO.Path.GetRandomFileName();
                        System.IO.File.WriteAllBytes(sFileBAP, bap_bytes);         // save the temp BAP file
    
                        // The firmware file is looked up in a TPMFW folder next to the chosen
                        // utility, e.g. C:\Tools\TPMConfig64.exe with sFirmwareFile "fw.bin" gives
                        // C:\Tools\TPMFW\fw.bin.
                        string sFileINF = System.IO.Path.GetDirectoryName(sTPM_configPath) + "\\TPMFW\\" + sFirmwareFile;               
                        // Both paths are wrapped in double quotes in the arguments below, so a
                        // quote inside sFileINF would end its argument early; such a path gets the
                        // same code as a bad signature.
                        if (sFileINF.IndexOf('"') < 0 && ValidateSignature.CheckIfSignedByHP(sFileINF)) {
                            // now we can update the TPM Firmware             
                            Process pProcess = new Process();
                            pProcess.StartInfo.FileName = sTPM_configPath;
                            pProcess.StartInfo.Arguments = string.Format("/s /c /f\"{0}\" /p\"{1}\"", sFileINF, sFileBAP); 
                            pProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                            pProcess.Start();
                            // WaitForExit has no timeout; the BAP file has to stay on disk until
                            // the utility exits, so wiping waits for the finally block.
                            pProcess.WaitForExit();              
                                    
                            State.logger.verbose("TPMConfig utility returned exit code: 0x{0:X4}", pProcess.ExitCode);
                            iRet = pProcess.ExitCode;
                            pProcess.Dispose();
                        }
                        else
                        {
                            State.logger.error ("TPM firmware bin file is not validly signed by HP.  Will not attempt TPM firmware update.");
                            iRet = (int)INTERNAL_ERRROR.UnsignedTPMFirmware;
                        }
                    }
                    else
                    {
                        State.logger.error ("TPMConfig utility is not validly signed by HP.  Will not attempt TPM firmware update.");
                        iRet = (int)INTERNAL_ERRROR.UnsignedTPMConfig;
                    }
                }
                else
                {
                    State.logger.error("Could not find the TPMConfig utility to update TPM firmware");
                    iRet = (int)INTERNAL_ERRROR.MissingTPMConfig;
                }
            }
            finally
            {
                // Runs on success, on error codes and on exceptions alike; the existence check
                // covers a write that failed before the file was created.
                if (!string.IsNullOrEmpty(sFileBAP))
                {
                    if (System.IO.File.Exists(sFileBAP))
                    {
                        Wipe.WipeFile(sFileBAP, 5);
                    }
                }
            }          
            State.logger.traceout("iRet = {0}", iRet);
            return iRet;
        }

        /// <summary>
        /// Returns the first candidate that exists: the x86 Program Files install folder, then the
        /// native Program Files one, then the bare file name resolved against the working
        /// directory. Returns an empty string if none exists. For example, when both install copies
        /// are present, the x86 one is returned.
        /// </summary>
        string GetTpmConfigPath ()
        {
            State.logger.tracein();
            string sTpmConfigPath = string.Empty;
            string sTpmConfigPath_32 = string.Empty;
            string sTpmConfigPath_64 = string.Empty;

            string sTpmConfigPathLocal = string.Empty; 
            string sTpmConfigPathLocal_in_mik = string.Empty;

            if (System.Environment.Is64BitOperatingSystem)
            {
                sTpmConfigPathLocal = System.IO.Path.GetFullPath(TPMCONFIG64_EXE);
                sTpmConfigPathLocal_in_mik = TPMCONFIG64_EXE_IN_MIK;
                State.logger.verbose("Its 64 bit OperatingSystem, sTpmConfigPathLocal='{0}' and sTpmConfigPathLocal_in_mik='{1}'", sTpmConfigPathLocal, sTpmConfigPathLocal_in_mik);
            }
            else
            {
                sTpmConfigPathLocal = System.IO.Path.GetFullPath(TPMCONFIG_EXE);
                sTpmConfigPathLocal_in_mik = TPMCONFIG_EXE_IN_MIK;
                State.logger.verbose("Its 32 bit OperatingSystem, sTpmConfigPathLocal='{0}' and sTpmConfigPathLocal_in_mik='{1}'", sTpmConfigPathLocal, sTpmConfigPathLocal_in_mik);
            }

            // If ProgramW6432 is unset, GetEnvironmentVariable returns null and the concatenation
            // leaves only the suffix, a path rooted on the current drive.
            sTpmConfigPath_64 = System.Environment.GetEnvironmentVariable("ProgramW6432") + sTpmConfigPathLocal_in_mik;
            sTpmConfigPath_32 = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFilesX86) + sTpmConfigPathLocal_in_mik;

            if (System.IO.File.Exists(sTpmConfigPath_32))
            {
                sTpmConfigPath = sTpmConfigPath_32;
            }
            else if (System.IO.File.Exists(sTpmConfigPath_64))
            {
                sTpmConfigPath = sTpmConfigPath_64;
            }
            else if (System.IO.File.Exists(sTpmConfigPathLocal))
            {
                sTpmConfigPath = sTpmConfigPathLocal;
            }
            else
            {
                sTpmConfigPath = "";
                State.logger.warning("Could not find TPMConfig executable.");
            }

            if (!string.IsNullOrEmpty(sTpmConfigPath))
            {
                State.logger.verbose("Found TPMConfig executable at: '{0}'", sTpmConfigPath);
            }

            State.logger.traceout();
            return sTpmConfigPath;
        }        
    }
}
