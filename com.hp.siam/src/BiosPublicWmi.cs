using System;
using System.Management;
using System.IO;
using System.Diagnostics;
using System.Text;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace com.hp.siam {

	///<summary>
	///Provides ability to set and get value of HP BCM settings via BiosConfigUtility and WMI.
	///</summary>
	public class BiosPublicWmi {
        private const string BCU_EXE = "BiosConfigUtility.exe";
        private const string BCU_EXE_IN_MIK = "\\HP\\HP MIK Client\\BiosConfigUtility.exe";
        private const string BCU_EXE_IN_BCU = "BCU\\BiosConfigUtility.exe";
        private const string PUBLIC_WMI_NAMESPACE = @"root\HP\InstrumentedBIOS";
        private const string TAGGED_PASSWORD_PREFIX = "<utf-16 />";

		//Queries
		private const string GET_SETTING_QUERY_FMT = "SELECT * FROM HP_BIOSSetting where Name = '{0}'";
		private const string BIOS_SETTING_INTF_QUERY = "SELECT * FROM HPBIOS_BIOSSettingInterface";

		//Class Names
		private const string CLASS_ENUMERATION = "HPBIOS_BIOSEnumeration";
		private const string CLASS_INTEGER = "HPBIOS_BIOSInteger";
		private const string CLASS_ORDERED_LIST = "HPBIOS_BIOSOrderedList";
		private const string CLASS_PASSWORD = "HPBIOS_BIOSPassword";
		private const string CLASS_STRING = "HPBIOS_BIOSString";

		private const string ISSET_BIOSPASSWORD_QUERY = "SELECT * FROM HPBIOS_BIOSPassword where Name = 'Setup Password'";

        private static string m_sEncodedBAP = "";

        public string EncodedBap
        {
            get { return m_sEncodedBAP; }
            set { m_sEncodedBAP = value; }
        }

		//Error Codes
		private enum INTERNAL_ERRROR {
			NoWMIMgmtObj = -1,		//no WMI ManagementObject found for the requested setting
			WrongVarType = -2,		//caller's output parameter has wrong type for requested setting
			MissingInterface = -3, 	//Could not find instance of HPBIOS_BIOSSettingInterface
			MissingBCU = -4, 		//Could not find the BiosConfigUtility program
			UnsignedBCU = -5, 		//The BiosConfigUtility is not validly signed by HP
			MgmtException = -6		//Caught a management exception during WMI queries
		}

		/// <summary>
		/// Private worker function to get a ManagementObject given the setting name.
		/// </summary>
		/// <param name="sName">Input: Setting name</param>
		/// <param name="moSetting">Output: ManagementObject of HP_BIosSetting containing the setting.</param>
		/// <returns>0 on Success, any other value on failure.</returns>
		private int GetBiosSettingObject ( string sName, out ManagementObject moSetting) {
			State.logger.tracein ("sName = {0}", sName);
			int iRet = 0;
			moSetting = null;

			try {
				string sQuery = String.Format (GET_SETTING_QUERY_FMT, sName);

				ManagementObjectSearcher searcher = new ManagementObjectSearcher(PUBLIC_WMI_NAMESPACE, sQuery);

				State.logger.verbose ("After instantiation of ManagementObjectSearcher object");

				foreach (ManagementObject single_mo in searcher.Get ()) {
					State.logger.verbose ("After searcher.Get()");
					moSetting = single_mo;
					break;
				}

				if ( moSetting == null) {
					State.logger.verbose ("No WMI ManagementObject found for setting name: '{0}'", sName);
					iRet = (int)INTERNAL_ERRROR.NoWMIMgmtObj;
				}

			} catch (ManagementException me) {
				State.logger.error ("ManagementException {0} occurred while querying for WMI data (name = '{1}'): {2}", me.ErrorCode, sName, me.Message);
				iRet = (int)INTERNAL_ERRROR.MgmtException;
			}
			State.logger.traceout ("iRet = {0}.", iRet);
			return iRet;
		}

        /// <summary>
        /// [private] Returns value of HP_BiosPassword IsSet
        /// </summary>
        /// <returns>true if bios password exist,false otherwise</returns>
        private bool IsSetBiosPassword()
        {
            bool isValueSet = false; 
            State.logger.tracein("IsSetBiosPassword()");
            ManagementObject moSetting = null;
 
            try
            {         
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(PUBLIC_WMI_NAMESPACE, ISSET_BIOSPASSWORD_QUERY);

                State.logger.verbose("After instantiation of ManagementObjectSearcher object");

                foreach (ManagementObject single_mo in searcher.Get())
                {
                    State.logger.verbose("After searcher.Get()");
                    moSetting = single_mo;
                    break;
                }

                if (moSetting == null)
                {
                    State.logger.verbose("No WMI ManagementObject found ");
                    isValueSet = false;
                }
                else
                {
                    if (moSetting["IsSet"].ToString() == "1")
                    {
                        isValueSet = true;
                        State.logger.verbose("bios password exist on client machine, IsSet:{0}", moSetting["IsSet"]);
                    }
                    else
                    {
                        isValueSet = false;
                        State.logger.verbose("bios password not exist on client machine, IsSet:{0}", moSetting["IsSet"]);
                    }

                }
            }
            catch (ManagementException me)
            {
                State.logger.error("ManagementException {0} occurred while querying for WMI data (name = 'Setup Password'): {1}", me.ErrorCode,  me.Message);
            }
            State.logger.traceout("IsSetBiosPassword(), iRet = {0}.", isValueSet);
            return isValueSet;
        }
        /// <summary>
		/// Obtains the value of a BIOS setting with given name.  Returns object of
		/// the retrieved value.  It is the caller's responsibility to check the data
		/// type of the object (may use GetClass() to determine the HPBIOS_BIOSSetting
		/// object type, and thus the object type.
		/// </summary>
		/// <param name="sName">Input: Setting name to retrieve value.</param>
		/// <param name="oValue">Output: Object containing the value of the setting.  Caller is responsible
		///  for verifying the WMI object type.</param>
		/// <param name="sClass">Output: Class of the HPBIOS_BIOSSetting derived object (as per HP_BIOSSetting.__CLASS)</param>
		/// <returns>Disposition code of the operation.</returns>
		public ItemDispositionCode GetBiosSettingValueAndClass ( string sName, out object oValue, out string sClass) {
			return GetDispositionCode (GetBiosSettingValueAndClassStatus (sName, out oValue, out sClass));
		}

		/// <summary>
		/// Private worker of GetBiosSettingValueAndClass that returns the status code itself, so the
		/// overloads map it once to a disposition code and keep it as their subcode.
		/// </summary>
		private int GetBiosSettingValueAndClassStatus ( string sName, out object oValue, out string sClass) {
			State.logger.tracein("sName = {0}", sName);
			int iRet = 0;
			oValue = null;
			sClass = "";

			try {
				ManagementObject moSetting;
				iRet = GetBiosSettingObject ( sName, out moSetting);
				if (iRet == 0) {
					sClass = (string)moSetting["__CLASS"];
					if ( sClass == CLASS_ENUMERATION) {
						oValue = moSetting["CurrentValue"];
					} else {
						oValue = moSetting["Value"];
					}
				}
			} catch (ManagementException me) {
				State.logger.error ("ManagementException {0} occurred while querying for WMI data (name = '{1}'): {2}", me.ErrorCode, sName, me.Message);
				iRet = (int)INTERNAL_ERRROR.MgmtException;
			}
			State.logger.traceout ("iRet = {0}.", iRet);
			return iRet;
		}

		/// <summary>
		/// Overload to obtain a BIOS setting of type string.
		/// </summary>
		/// <param name="sName">Input: Name of the setting to retrieve.</param>
		/// <param name="sValue">Output: value of the setting.</param>
		public ItemDispositionCode GetBiosSettingValue ( string sName, out string sValue) {
			State.logger.tracein ("sName = {0}", sName);

			int iRet = 0;
			sValue = "";
			object oValue;
			string sClass;
			iRet = GetBiosSettingValueAndClassStatus (sName, out oValue, out sClass);
			if (iRet == 0) {
				if (sClass == CLASS_STRING || sClass == CLASS_ENUMERATION) {
					sValue = (string)oValue;
				} else {
					iRet = (int)INTERNAL_ERRROR.WrongVarType;
					State.logger.warning ("Setting '{0}' has class: '{1}'.  Call overload with proper type of output parameter.", sName, sClass);
				}
			}

			ItemDispositionCode dispCode = GetDispositionCode (iRet);
			State.logger.traceout ("iDispCode = {0}.  Value of '{1}' setting is: '{2}'", dispCode, sName, sValue);

			return dispCode;
		}

        /// <summary>
        /// Overload to obtain a BIOS setting of type string.  Also gets the sub-code and subcode
        /// description for the operation.
        /// </summary>
        /// <param name="sName">Input: Name of the setting to retrieve.</param>
        /// <param name="sValue">Output: value of the setting.</param>
        /// <param name="Subcode">Output: Sub status codes reported by hp bios WMI</param>
        /// <param name="SubcodeInfo">Output: Sub status code descriptions reported by hp bios WMI</param>
        /// <returns>Item disposition code</returns>
        public ItemDispositionCode GetBiosSettingValue (string sName, out string sValue, out int Subcode, out string SubcodeInfo)
        {
            State.logger.tracein ("GetBiosSettingValue(), sName = {0}", sName);

            int iRet = 0;
            sValue = "";
            Subcode = 0;
            SubcodeInfo = String.Empty;

            object oValue;
            string sClass;
            iRet = GetBiosSettingValueAndClassStatus (sName, out oValue, out sClass);

            if ( iRet == 0 ) {
                if ( sClass == CLASS_STRING || sClass == CLASS_ENUMERATION || sClass == CLASS_INTEGER) {
                    sValue = (string) oValue;
                } else {
                    iRet = (int)INTERNAL_ERRROR.WrongVarType ;
                    State.logger.warning ( "Setting '{0}' has class: '{1}'.  Call overload with proper type of output parameter.", sName, sClass);
                }
            }

            ItemDispositionCode dispCode = GetDispositionCode (iRet);
            Subcode = iRet;
            SubcodeInfo = GetSubcodeInfo(iRet);
            State.logger.verbose ("GetBiosSettingValue(), iDispCode = {0}.  Value of '{1}' setting is: '{2}' and Subcode='{3}' SubcodeInfo='{4}'", dispCode, sName, sValue, Subcode, SubcodeInfo);
            State.logger.traceout("GetBiosSettingValue()");
            return dispCode;
        }

		/// <summary>
		/// Overload to obtain a BIOS setting of type int.
		/// </summary>
		/// <param name="sName">Input: Name of the setting to retrieve.</param>
		/// <param name="iValue">Output: value of the setting</param>
		public ItemDispositionCode GetBiosSettingValue ( string sName, out int iValue) {
			State.logger.tracein("sName = {0}", sName);

			int iRet = 0;
			iValue = 0;
			object oValue;
			string sClass;
			iRet = GetBiosSettingValueAndClassStatus (sName, out oValue, out sClass);
			if (iRet == 0) {
				if ( sClass == CLASS_INTEGER) {
					iValue = Convert.ToInt32 ((string)oValue);
				} else {
					iRet = (int)INTERNAL_ERRROR.WrongVarType;
					State.logger.warning ("Setting '{0}' has class: '{1}'.  Call overload with proper type of output parameter.", sName, sClass);
				}
			}

			ItemDispositionCode dispCode = GetDispositionCode (iRet);
			State.logger.traceout ("iDispCode = {0}.  Value of '{1}' setting is: '{2}'", dispCode, sName, iValue);

			return dispCode;
		}

		/// <summary>
		/// Overload to obtain a BIOS setting of type ordered list.
		/// </summary>
		/// <param name="sName">Input: Name of the seting to retrieve.</param>
		/// <param name="asValues">Output: array of strings containing the values of the setting.</param>
		public ItemDispositionCode GetBiosSettingValue ( string sName, out string[] asValues) {
			State.logger.tracein("sName = {0}", sName);

			int iRet = 0;
			asValues = null;

			ManagementObject moSetting;
			iRet = GetBiosSettingObject ( sName, out moSetting);
			if (iRet == 0) {
				string sClass = (string)moSetting["__CLASS"];

				if ( sClass == CLASS_ORDERED_LIST) {
					uint uiSize = (uint)moSetting["Size"];
					string[] asSplitter = ((string)moSetting["Value"]).Split(',');
					asValues = new string[uiSize];
					for ( int i=0; i < uiSize && i < asSplitter.Length; i++ ) {
						asValues[i] = asSplitter [i];
					}
				} else {
					iRet = (int)INTERNAL_ERRROR.WrongVarType;
					State.logger.warning ("Setting '{0}' has class: '{1}'.  Call overload with proper type of output parameter.", sName, sClass);
				}
			}

			ItemDispositionCode dispCode = GetDispositionCode (iRet);
			State.logger.traceout ("iDispCode = {0}.  Value of '{1}' setting is: array of strings'", dispCode, sName);
			return dispCode;
		}

		/// <summary>
		/// Overload to set the value of a BCU setting of type Integer.
		/// </summary>
		/// <param name="sName">String name of the setting to set.</param>
		/// <param name="iValue">Integer value to set the setting to.</param>
		/// <returns>Item disposition code</returns>
		public ItemDispositionCode SetBiosSettingValue ( string sName, int iValue) {
			return SetBiosSettingValue ( sName, String.Format("{0}",iValue));
		}

		/// <summary>
		/// Overload to set the value of a BCU setting of type ordered list.
		/// </summary>
		/// <param name="sName">String name of the setting to set.</param>
		/// <param name="asValues">Array of string values to set the setting to.</param>
		/// <returns>Item disposition code</returns>
		public ItemDispositionCode SetBiosSettingValue ( string sName, string[] asValues) {
			StringBuilder sbAllValues = new StringBuilder ("");
			foreach ( string sTemp in asValues) {
				sbAllValues.Append ( sTemp + ",");
			}
			if (sbAllValues.Length > 0) {
				sbAllValues.Remove ( sbAllValues.Length - 1, 1);
			}
			return SetBiosSettingValue ( sName, sbAllValues.ToString());
		}

        /// <summary>
        /// Returns true if the given command-line value contains a double quote.
        /// </summary>
        private static bool ContainsQuote(string sText)
        {
            return sText != null && sText.IndexOf('"') >= 0;
        }

        /// <summary>
        /// Given the name and value of the setting, calls BCU to set the value.
        /// </summary>
        /// <param name="sName">Name of the setting to set.</param>
        /// <param name="sValue">Value to set the setting to.</param>
        /// <returns>Item disposition code</returns>
        public ItemDispositionCode SetBiosSettingValue(string sName, string sValue)
        {
            State.logger.tracein("sName = '{0}'.  sValue = '{1}'", sName, sValue);

            int iRet = 0;
            string passwordpath = string.Empty;
            ItemDispositionCode dispCode;
            try
            {
                string bcuPath = GetBcuPath();
                if (ContainsQuote(sName) || ContainsQuote(sValue))
                {
                    State.logger.error("Setting name or value for '{0}' contains a quote character.  Will not attempt to update setting.", sName);
                    iRet = 21;
                }
                else if (!string.IsNullOrEmpty(bcuPath))
                {
                    if (ValidateSignature.CheckIfSignedByHP(bcuPath))//returns true if bcu is validly signed
                    {
                        byte[] passwordbyte = Convert.FromBase64String(EncodedBap);
                        string tempFolder = Path.GetTempPath().TrimEnd(Path.DirectorySeparatorChar);
                        if (!Directory.Exists(tempFolder))
                        {
                            Directory.CreateDirectory(tempFolder);
                        }
                        passwordpath = tempFolder + "\\" + Path.GetRandomFileName();
                        File.WriteAllBytes(passwordpath, passwordbyte);

                        Process BiosProcess = new Process();
                        BiosProcess.StartInfo.FileName = bcuPath;
                        BiosProcess.StartInfo.Arguments = string.Format("/setvalue:\"{0}\",\"{1}\" /cpwdfile:\"{2}\"", sName, sValue, passwordpath);
                        BiosProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                        BiosProcess.Start();
                        BiosProcess.WaitForExit();
                        State.logger.verbose("BiosConfigUtility returned exit code: {0}", BiosProcess.ExitCode);
                        iRet = BiosProcess.ExitCode;
                        BiosProcess.Dispose();
                    }
                    else
                    {
                        State.logger.error("BiosConfigUtility is not validly signed by HP.  Will not attempt to update setting {0}.", sName);
                        iRet = (int)INTERNAL_ERRROR.UnsignedBCU;
                    }
                }
                else
                {
                    State.logger.error("Could not find the BiosConfigUtility to set BIOS setting '{0}'", sName);
                    iRet = (int)INTERNAL_ERRROR.MissingBCU;
                }
            }
            finally
            {
                if (!string.IsNullOrEmpty(passwordpath) && File.Exists(passwordpath))
                {
                    Wipe.WipeFile(passwordpath, 5);
                }
            }
            dispCode = GetDispositionCode(iRet);
            State.logger.traceout("iDispCode = {0}", dispCode);
            return dispCode;
        }

        /// <summary>
        /// Given the name and value of the setting, calls BCU to set the value and return sub status code and append it in Subcode & SubcodeInfo
        /// </summary>
        /// <param name="sName">Name of the setting to set.</param>
        /// <param name="sValue">Value to set the setting to.</param>
        /// <param name="Subcode">Error code convend to Subcodes as achieved by private int GetBiosSettingObject ( string sName, out ManagementObject moSetting)</param>
        /// <param name="SubcodeInfo">Error descriptions corrensponding to Subcodes as achieved by private int GetBiosSettingObject ( string sName, out ManagementObject moSetting)</param>
        /// <returns>Item disposition code</returns>
        public ItemDispositionCode SetBiosPassword(string sName, string sValue, out int Subcode, out string SubcodeInfo)
        {
            State.logger.tracein("SetBiosPassword(), sName = '{0}'", sName);

            int iRet = 0;
            string currentpasswordpath = string.Empty;
            string newpasswordpath = string.Empty;
            Subcode = 0;
            SubcodeInfo = String.Empty;
            ItemDispositionCode dispCode;
            try
            {
                string bcuPath = GetBcuPath();
                if (!string.IsNullOrEmpty(bcuPath))
                {
                    if (ValidateSignature.CheckIfSignedByHP(bcuPath))//returns true if bcu is validly signed
                    {
                                            
                        if (IsSetBiosPassword())
                            State.logger.verbose("SetBiosPassword(), IsSetBiosPassword is true");
                        else
                        {
                            EncodedBap = String.Empty;
                            State.logger.verbose("SetBiosPassword(), IsSetBiosPassword is false");
                        }

                        byte[] currentpasswordbyte = Convert.FromBase64String(EncodedBap);
                        byte[] newpasswordbyte = Convert.FromBase64String(sValue);
                        string tempFolder = Path.GetTempPath().TrimEnd(Path.DirectorySeparatorChar);
                        Process BiosProcess = new Process();
                        BiosProcess.StartInfo.FileName = bcuPath;

                        if (string.IsNullOrEmpty(EncodedBap))
                            State.logger.verbose("SetBiosPassword(), setting bios password first time");
                        else if (!string.IsNullOrEmpty(sValue))
                            State.logger.verbose("SetBiosPassword(), changing current bios password with new password");
                        else
                            State.logger.verbose("SetBiosPassword(), removing the bios password");

                        if (!Directory.Exists(tempFolder))
                        {
                            Directory.CreateDirectory(tempFolder);
                        }
                        currentpasswordpath = tempFolder + "\\" + Path.GetRandomFileName();
                        File.WriteAllBytes(currentpasswordpath, currentpasswordbyte);


                        if (!Directory.Exists(tempFolder))
                        {
                            Directory.CreateDirectory(tempFolder);
                        }
                        newpasswordpath = tempFolder + "\\" + Path.GetRandomFileName();
                        File.WriteAllBytes(newpasswordpath, newpasswordbyte);


                        if (string.IsNullOrEmpty(EncodedBap) && !string.IsNullOrEmpty(sValue))  //if set first time and provide new password
                            BiosProcess.StartInfo.Arguments = string.Format("/nspwdfile:\"{0}\"", newpasswordpath);
                        else if(!string.IsNullOrEmpty(EncodedBap) && !string.IsNullOrEmpty(sValue)) //if change password provide both current and new
                            BiosProcess.StartInfo.Arguments = string.Format("/cpwdfile:\"{0}\" /nspwdfile:\"{1}\"", currentpasswordpath, newpasswordpath);
                        else if (!string.IsNullOrEmpty(EncodedBap) && string.IsNullOrEmpty(sValue)) //if set to remove the password provid current password and new password as empty
                            BiosProcess.StartInfo.Arguments = string.Format("/cpwdfile:\"{0}\" /nspwdfile:\"\"", currentpasswordpath);
                     

                        BiosProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                        BiosProcess.Start();
                        BiosProcess.WaitForExit();
                        State.logger.verbose("BiosConfigUtility returned exit code: {0}", BiosProcess.ExitCode);
                        iRet = BiosProcess.ExitCode;
                        BiosProcess.Dispose();
                    }
                    else
                    {
                        State.logger.error("BiosConfigUtility is not validly signed by HP.  Will not attempt to update setting {0}.", sName);
                        iRet = (int)INTERNAL_ERRROR.UnsignedBCU;
                    }
                }
                else
                {
                    State.logger.error("Could not find the BiosConfigUtility to set BIOS setting '{0}'", sName);
                    iRet = (int)INTERNAL_ERRROR.MissingBCU;
                }

            }
            catch (Exception ex)
            {
                State.logger.error("Received exception:'{0}'", ex);
                iRet = 999;     
            }
            finally
            {
                if (!string.IsNullOrEmpty(currentpasswordpath) && File.Exists(currentpasswordpath))
                {
                    Wipe.WipeFile(currentpasswordpath, 5);
                }

                if (!string.IsNullOrEmpty(newpasswordpath) && File.Exists(newpasswordpath))
                {
                    Wipe.WipeFile(newpasswordpath, 5);
                }
            }
            dispCode = GetDispositionCode(iRet);
            Subcode = iRet;
            SubcodeInfo = GetSubcodeInfo(iRet);
            State.logger.verbose("SetBiosPassword(), iDispCode={0}, Subcode={1}, SubcodeInfo={2}", dispCode, Subcode, SubcodeInfo);
            State.logger.traceout("SetBiosPassword()");
            return dispCode;
        }

        /// <summary>
        /// Given the name and value of the setting, calls BCU to set the value and return sub status code and append it in Subcode & SubcodeInfo
        /// </summary>
        /// <param name="sName">Name of the setting to set.</param>
        /// <param name="sValue">Value to set the setting to.</param>
        /// <param name="Subcode">Error code convend to Subcodes as achieved by private int GetBiosSettingObject ( string sName, out ManagementObject moSetting)</param>
        /// <param name="SubcodeInfo">Error descriptions corrensponding to Subcodes as achieved by private int GetBiosSettingObject ( string sName, out ManagementObject moSetting)</param>
        /// <returns>Item disposition code</returns>
        public ItemDispositionCode SetBiosSettingValue ( string sName, string sValue, out int Subcode, out string SubcodeInfo)
        {
            State.logger.tracein ( "SetBiosSettingValue(), sName = '{0}'.  sValue = '{1}'", sName, sValue);
            int iRet = 0;
            string passwordpath = string.Empty;
            Subcode = 0;
            SubcodeInfo = String.Empty;

            ItemDispositionCode dispCode;
            try {
                string bcuPath = GetBcuPath();
                if ( ContainsQuote(sName) || ContainsQuote(sValue)) {
                    State.logger.error ( "Setting name or value for '{0}' contains a quote character.  Will not attempt to update setting.", sName);
                    iRet = 21;
                } else if ( !string.IsNullOrEmpty(bcuPath)) {
                    if ( ValidateSignature.CheckIfSignedByHP( bcuPath)) {//returns true if bcu is validly signed
                        byte[] passwordbyte = Convert.FromBase64String(EncodedBap);
                        string tempFolder = Path.GetTempPath().TrimEnd(Path.DirectorySeparatorChar);
                        if(!Directory.Exists(tempFolder))
                        {
                           Directory.CreateDirectory(tempFolder);
                        }
                        passwordpath = tempFolder + "\\" + Path.GetRandomFileName();
                        File.WriteAllBytes(passwordpath, passwordbyte);

                        Process BiosProcess = new Process();
                        BiosProcess.StartInfo.FileName = bcuPath;
                        BiosProcess.StartInfo.Arguments = String.Format ("/setvalue:\"{0}\",\"{1}\" /cpwdfile:\"{2}\"", sName, sValue,passwordpath); 
                        BiosProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                        BiosProcess.Start();
                        BiosProcess.WaitForExit ();
                        State.logger.verbose ("BiosConfigUtility returned exit code: {0}", BiosProcess.ExitCode);
                        iRet = BiosProcess.ExitCode;
                        BiosProcess.Dispose();
                    } else {
                        State.logger.error ( "BiosConfigUtility is not validly signed by HP.  Will not attempt to update setting {0}.", sName);
                        iRet = (int)INTERNAL_ERRROR.UnsignedBCU;
                    }
                } else {
                    State.logger.error ( "Could not find the BiosConfigUtility to set BIOS setting '{0}'", sName);
                    iRet = (int)INTERNAL_ERRROR.MissingBCU;
                }
            }
            finally
            {
                if (!string.IsNullOrEmpty(passwordpath) && File.Exists(passwordpath))
                {
                    Wipe.WipeFile(passwordpath, 5); 
                }
            }
            dispCode = GetDispositionCode (iRet);
            Subcode = iRet;
            SubcodeInfo = GetSubcodeInfo(iRet);
            State.logger.verbose ( "SetBiosSettingValue(), iDispCode={0}, Subcode={1}, SubcodeInfo={2}", dispCode, Subcode, SubcodeInfo);
            State.logger.traceout ( "SetBiosSettingValue()");
            return dispCode;
        }

        /// <summary>
        /// Given the status code of the call, returns sub status code description
        /// </summary>
        /// <param name="iStatusCode">Input: is the status code that's stored in HP_SettingData.Status</param>
        /// <returns>Set of string description</returns>
        private string GetSubcodeInfo(int iStatusCode )
        {
             State.logger.tracein("GetSubcodeInfo(), start");
             Dictionary<int, string> mapping = new Dictionary<int, string>
             {
                //Error Codes
		        {  0, "Operation succeeded."},
                { 1,"WMI result code - Setting is not supported on system."},
                { 2,"WMI result code - Operation failed for unknown reason."},
                { 3,"WMI result code - Operation timed out."},
                { 4,"WMI result code - Operation failed."},
                { 5,"WMI result code - A parameter is missing or wrong type."},
                { 6, "WMI result code - Setting modification failed due to BIOS permissions."},
                { 32768, "Security policy is violated."},
                { 32769, "Dependency condition is not met."},
                { 32770, "Unsupported configuration."},
                { 10, "Valid password not provided."},
                { 11, "BCU was unable to locate the configuration file or unable to read the file at the specified path."},
                { 12, "First line in config file is not the keyword BIOSConfig."},
                { 13, "Failed to change setting."},
                { 14, "BCU not ready to write file."},
                { 15, "Command line syntax error."},
                { 16, "BCU was unable to connect to HP BIOS WMI. WMI classes are corrupted or the system is not supported."},
                { 17, "Help is invoked."},
                { 18, "Setting is unchanged"},
                { 19, "Setting is read-only."},
                { 20, "Invalid setting name."},
                { 21, "Invalid setting value."},
                { 23, "System not supported. Unable to connect to HP BIOS WMI namespace"},
                { 24, "System not supported. Unable to connect to HP WMI namespace"},
                { 25, "System not supported. Unable to connect to PUBLIC WMI namespace"},
                { 26, "Unable to connect to WMI. Ensure that WMI service is enabled and running"},
                { 30, "Unable to read or decrypt the password file."},
                { 31, "Password is not F10 compatible."},
                { 32, "Platform does not support Unicode passwords."},
                { 33, "Config file contains no settings or they are commented out."},

		//Our internal error codes
                { (int)INTERNAL_ERRROR.NoWMIMgmtObj, "-1 No WMI ManagementObject found for the setting"},
                { (int)INTERNAL_ERRROR.WrongVarType, "-2 Caller's output variable does not match the type of the requested setting"},
                { (int)INTERNAL_ERRROR.MissingInterface, "-3 Could not find instance of HPBIOS_BIOSSettingInteface"},
                { (int)INTERNAL_ERRROR.MissingBCU, "-4 Could not find the BiosConfigUtility to set BIOS setting"},
                { (int)INTERNAL_ERRROR.UnsignedBCU, "-5 BiosConfigUtility is not validly signed by HP"},
                { (int)INTERNAL_ERRROR.MgmtException, "-6 Exception caught while querying for WMI data -- check logs for details"}

             };

             string SubCodeValue;

             if (!mapping.TryGetValue(iStatusCode, out SubCodeValue))
             {
                 State.logger.verbose("Unknows status code ({0}). Returning empty subinfo", iStatusCode);
                 SubCodeValue = String.Empty;
             }

             State.logger.traceout("GetSubcodeInfo(), SubInfo={0}", SubCodeValue);
             return SubCodeValue;
        }

		/// <summary>
        /// Private function to get the path to the BIOS Configuration Utility.
        /// </summary>
        private string GetBcuPath() {
			string sRet;
			string sDefaultPath = Path.GetFullPath(BCU_EXE);
			string sBcuInBCU = Path.GetFullPath(BCU_EXE_IN_BCU);
			string program64 = Environment.GetEnvironmentVariable("ProgramW6432");
			string program32 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
			string sMIKPath = string.Concat(program64, BCU_EXE_IN_MIK);
			string sXPAMIKPath = string.Concat(program32, BCU_EXE_IN_MIK);

			if (File.Exists(sXPAMIKPath)) {
				sRet = sXPAMIKPath;
			} else if (File.Exists(sMIKPath)) {
				sRet = sMIKPath;
			} else if (File.Exists (sDefaultPath)) {
				sRet = sDefaultPath;
			} else if (File.Exists (sBcuInBCU)) {
				sRet = sBcuInBCU;
			} else {
				sRet = "";
				State.logger.warning ("Could not find BCU executable.");
			}
			if (!string.IsNullOrEmpty (sRet)) {
				State.logger.verbose ("Found BCU executable at: '{0}'", sRet);
			}

			return sRet;
		}

        /// <summary>
        /// Private worker function that maps Bios WMI error codes to the disposition codes for responses in SI-AM software inventory protocol.
        /// </summary>
        /// <param name="iStatusCode">Input: disposition code as determined by respective methods</param>
		private ItemDispositionCode GetDispositionCode ( int iStatusCode) {
			ItemDispositionCode dispCode = ItemDispositionCode.Success;

			Dictionary<int, ItemDispositionCode> mapping = new Dictionary<int, ItemDispositionCode>()
			{
                //Error Codes
	            { 0, ItemDispositionCode.Success},
                { 1, ItemDispositionCode.FailedItemNotKnown},
                { 2, ItemDispositionCode.FailedOther},
                { 3, ItemDispositionCode.FailedTimeout},
                { 4, ItemDispositionCode.FailedOther},
                { 5, ItemDispositionCode.FailedOther},
                { 6, ItemDispositionCode.FailedNoPermission},
                { 32768, ItemDispositionCode.FailedNoPermission},
                { 32769, ItemDispositionCode.FailedIncorrectType},
                { 32770, ItemDispositionCode.FailedIncorrectType},
                { 10, ItemDispositionCode.FailedNoPermission},
                { 11, ItemDispositionCode.FailedOther},
                { 12, ItemDispositionCode.FailedOther},
                { 13, ItemDispositionCode.FailedOther},
                { 14, ItemDispositionCode.FailedOther},
                { 15, ItemDispositionCode.FailedOther},
                { 16, ItemDispositionCode.FailedSystemError},
                { 17, ItemDispositionCode.FailedOther},
                { 23,ItemDispositionCode.FailedSystemError},
                { 24,ItemDispositionCode.FailedSystemError},
                { 25,ItemDispositionCode.FailedSystemError},
                { 26, ItemDispositionCode.FailedSystemError},
                { 30, ItemDispositionCode.FailedNoPermission},
                { 31, ItemDispositionCode.FailedNoPermission},
                { 32, ItemDispositionCode.FailedOther},
                { 33, ItemDispositionCode.FailedOther},
	        //Our internal error codes
                { (int)INTERNAL_ERRROR.NoWMIMgmtObj, ItemDispositionCode.FailedItemNotKnown},
                { (int)INTERNAL_ERRROR.WrongVarType, ItemDispositionCode.FailedIncorrectType},
                { (int)INTERNAL_ERRROR.MissingInterface, ItemDispositionCode.FailedWriteNotAllowed},
                { (int)INTERNAL_ERRROR.MissingBCU, ItemDispositionCode.FailedSystemError},
                { (int)INTERNAL_ERRROR.UnsignedBCU, ItemDispositionCode.FailedSystemError},
                { (int)INTERNAL_ERRROR.MgmtException, ItemDispositionCode.FailedSystemError} 
			};

			if (!mapping.TryGetValue(iStatusCode, out dispCode)) {
				State.logger.verbose ("Unknows status code ({0}). Returning ItemDispositionCode.FailedOther. Consider adding an explicit mapping.", iStatusCode);
				dispCode = ItemDispositionCode.FailedOther;
			}
			return dispCode;
			
		}

	}
}
