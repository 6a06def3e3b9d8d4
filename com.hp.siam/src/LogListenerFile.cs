/*
 * Appends log lines to a text file and rotates it into numbered backups in the same folder once it
 * grows past a size limit given in kilobytes. The constructor resolves the path, creates its
 * folder, and rotates once if an existing file is already too big. The limit is read lazily from
 * the policy registry on first use and cached in m_iMaxFileSize. To avoid checking the file size
 * on each write, WriteLine counts lines and calls HandleMaxFileSize only after about ten lines per
 * kilobyte of limit.
 */
using Microsoft.Win32;
using System;
using System.IO;

namespace com.hp.siam
{
    public class LogListenerFile : LogListener
    {
        private string m_sPolicySubkeyName;
        private string m_sLogLevelPolicyName;
        private string m_sLogFilePath;
        private string m_sFileSizePolicyName;
        /// <summary>
        /// Counts lines written since the last rotation. It is compared against MaxFileSize * 10
        /// and is reset on rotation or halved when no rotation happened.
        /// </summary>
        private int m_iLogCounter = 0;

        /// <summary>
        /// Returns the limit in kilobytes. A cached -1 means the limit hasn't been read yet, so the
        /// registry is read on first access, giving for example 10240 when no policy value exists.
        /// </summary>
        private int MaxFileSize
        {
            get
            {
                int temp = 0;

                if (m_iMaxFileSize == -1)
                {
                    GetMaxFileSize(out temp);

                    m_iMaxFileSize = temp;
                }
                else
                {
                    temp = m_iMaxFileSize;
                }

                return temp;
            }
        }
        
        /// <summary>
        /// Takes the size limit from a policy value named "MaxLogSize".
        /// </summary>
        public LogListenerFile(
            Level logLevel,
            string sPolicySubkeyName,
            string sLogLevelPolicyName,
            string sLogFileName)
            : this(logLevel, sPolicySubkeyName, sLogLevelPolicyName, sLogFileName, "MaxLogSize")
        {
        }

        private int m_iMaxFileSize = -1;        
        public LogListenerFile(
            Level logLevel,
            string sPolicySubkeyName,
            string sLogLevelPolicyName,
            string sLogFileName,
            string sLogFileSizePolicyName)
        {
            this.level = logLevel;
            this.m_sPolicySubkeyName = sPolicySubkeyName;
            this.m_sLogLevelPolicyName = sLogLevelPolicyName;
            this.m_sFileSizePolicyName = sLogFileSizePolicyName;            

            // get values from the registry            
            UpdateLogLevelFromRegistry(sPolicySubkeyName, sLogLevelPolicyName);            
            
            try
            {                
                // make sure that the directory exists, and create if necessary                 
                this.m_sLogFilePath = System.Environment.ExpandEnvironmentVariables(sLogFileName);
                // A path such as "%TEMP%\my.log" expands to a full path. A bare name such as
                // "my.log" has no directory, so the file is placed under the expanded
                // %appdata%\hpqlog folder instead.
                string dirPath = Path.GetDirectoryName(this.m_sLogFilePath);
                if (String.IsNullOrEmpty(dirPath))
                {
                    dirPath = System.Environment.ExpandEnvironmentVariables(@"%appdata%\hpqlog");
                    this.m_sLogFilePath = dirPath + @"\" + sLogFileName;
                }
                // This has no effect if the folder already exists. If any step here throws, the
                // path may be left unset, and later writes and rotations then fail inside their
                // own catch blocks.
                Directory.CreateDirectory(dirPath);
            }
            catch
            {
                // consume this exception - we can't write out the log, but
                // there's no reason to kill the parent process
            }

            // Rotates a file left over from earlier runs if it already exceeds the limit.
            this.HandleMaxFileSize();
        }

        public override void WriteLine(Level severity, DateTime timeStamp, int threadId, string caller, string value)
        {
            // The post-increment compares the old count. With the default 10240 KB, the check
            // first runs when the count passes 102400. A failed or unneeded rotation halves the
            // count, so 102402 becomes 51201 and the next check comes about 51200 lines later.
            if (this.m_iLogCounter++ > this.MaxFileSize * 10)
            {
                if (this.HandleMaxFileSize())
                {
                    this.m_iLogCounter = 0;
                }
                else
                {
                    // This will check for max file size when we increment
                    // this count to at most 150% of MaxFileSize * 10.
                    this.m_iLogCounter /= 2;
                }
            }

            // Rotation happens before the line is built and appended, so this line lands in the
            // new file.
            string msg = timeStamp.ToString("yyyy/MM/dd HH:mm:ss.fff") + "|"
                + threadId.ToString("X8") + "|" + severity.ToString().PadRight(11) + "|" + caller + "|" + value;

            try
            {
                // The file is opened, appended to and closed for each line, and created if
                // missing. No handle stays open between writes, so rotation can copy and delete
                // the file.
                using (StreamWriter w = File.AppendText(this.m_sLogFilePath))
                {
                    w.WriteLine(msg);
                }
            }
            catch
            {
                // consume this exception - we can't write out the log, but
                // there's no reason to kill the parent process
            }
        }

        /// <summary>
        /// Returns the number after the last underscore of the name without its extension:
        /// "app_0003.log" gives 3, and "app.log" gives -1. If the suffix isn't a number or is
        /// outside the Int16 range, Convert.ToInt16 throws; the rotation loop catches that and
        /// skips the file.
        /// </summary>
        public static int GetIndexFromFileName(string sFile)
        {
            string sFilenameNoExt = Path.GetFileNameWithoutExtension(sFile);
            int nIndexUnderscore = sFilenameNoExt.LastIndexOf("_");

            if (nIndexUnderscore == -1)
            {
                return -1;
            }

            return Convert.ToInt16(sFilenameNoExt.Substring(nIndexUnderscore + 1, sFilenameNoExt.Length - nIndexUnderscore - 1));
        }

        /// <summary>
        /// Returns true only when the file existed, the limit is positive, and the file was moved
        /// to a backup. Every other case, including any I/O exception, returns false, so WriteLine
        /// halves its counter instead of resetting it.
        /// </summary>
        private bool HandleMaxFileSize()
        {
            bool bEnableLogThisTime = false;

            try
            {
                if (File.Exists(this.m_sLogFilePath))
                {
                    string destFileName = String.Empty;
                    FileInfo fi = new FileInfo(this.m_sLogFilePath);

                    // MaxFileSize is in kilobytes, so the default 10240 means more than 10485760
                    // bytes. A limit of 0 or less turns rotation off.
                    if (this.MaxFileSize > 0 && fi.Length > this.MaxFileSize * 1024)
                    {
                        // backup the series and start anew

                        // 1. get a list of all files in this dir that
                        //    qualify for the MSL file series
                        // 2. if we have less than 10 (000 - 009) files,
                        //		start a new one
                        // 3.  if we have 10, find the oldest based on last
                        //		modified & overwrite that one
                        string[] files = Directory.GetFiles(fi.DirectoryName,
                            Path.GetFileNameWithoutExtension(this.m_sLogFilePath) + "_*.log");
                        // The search above matches backups such as app_0001.log next to app.log.
                        // Files whose suffix isn't numeric are still in the list and take part in
                        // the oldest-file search below.
                        int numMaxFileIndex = 0;
                        string maxFileIndex = null;

                        // find the current max value
                        foreach (string tempFile in files)
                        {
                            try
                            {
                                // A name whose suffix can't be parsed throws here and is skipped,
                                // so it never raises the highest index.
                                int numCurrentIndex = GetIndexFromFileName(tempFile);
                                if (numCurrentIndex > numMaxFileIndex)
                                {
                                    numMaxFileIndex = numCurrentIndex;
                                }
                            }
                            catch (Exception)
                            {
                                continue;
                            }
                        }

                        // The next index is one past the highest found, so with no backups yet the
                        // first backup gets index 1.
                        numMaxFileIndex++;

                        if (numMaxFileIndex < 10)
                        {
                            // The "000" prefix gives four digits only for 1 to 9 (for example,
                            // app_0004.log), so at most nine numbered backups are created before
                            // the series wraps.
                            maxFileIndex = "000" + numMaxFileIndex.ToString();
                            destFileName = fi.DirectoryName + @"\" + Path.GetFileNameWithoutExtension(this.m_sLogFilePath) + "_" + maxFileIndex + ".log";
                        }
                        else
                        {
                            // Once index 10 is reached, the backup with the earliest last-write
                            // time is overwritten in place and keeps its name. After a wrap, the
                            // numbers no longer follow age.
                            DateTime oldestFileTime = File.GetLastWriteTime(files[0]);
                            string firstFileToDelete = files[0];

                            foreach (string curFile in files)
                            {
                                DateTime curLastWriteTime = File.GetLastWriteTime(curFile);
                                if (curLastWriteTime.CompareTo(oldestFileTime) < 0)
                                {
                                    oldestFileTime = curLastWriteTime;
                                    firstFileToDelete = curFile;
                                }
                            }

                            destFileName = firstFileToDelete;
                        }

                        // ready for writing - do the file copy and delete
                        File.Copy(this.m_sLogFilePath, destFileName, true);
                        // This delete runs only if the copy succeeded, so the next append creates
                        // a new file. If the copy throws, the original file stays and false is
                        // returned.
                        File.Delete(this.m_sLogFilePath);
                        bEnableLogThisTime = true;
                    }
                }
            }

            catch (Exception)
            {
                // consume this exception - rotation is skipped this time
            }

            return bEnableLogThisTime;
        }

        /// <summary>
        /// Any DWORD under the policy name is returned as-is, including 0 or negative values. A
        /// missing key or value, a value of another type, or an exception yields the 10240 default.
        /// </summary>
        private void GetMaxFileSize(out int iMaxFileSize)
        {
            int iDefaultFileSize = 10 * 1024;   // 10MB

            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Policies\HP\" + this.m_sPolicySubkeyName);
                if (key != null)
                {
                    object oValue = null;
                    // set the max file size, if it's present
                    oValue = key.GetValue(this.m_sFileSizePolicyName);
                    key.Close();
                    if (oValue != null && oValue.GetType() == typeof(int))
                    {
                        iMaxFileSize = (int)oValue;
                    }
                    else
                    {
                        iMaxFileSize = iDefaultFileSize;
                    }
                }
                else
                {
                    iMaxFileSize = iDefaultFileSize;
                }
            }
            catch (Exception)
            {
                iMaxFileSize = iDefaultFileSize;
            }
        }
    }
}
