using System;
using System.Text;
using System.IO;
using System.Security.Principal;
using System.Security.Cryptography;

namespace com.hp.siam
{
    /// <summary>
    /// Overwrites a file with random data before deleting it, so its contents, length, timestamps
    /// and name are harder to recover.
    /// </summary>
    class Wipe
    {
        /// <summary>
        /// Errors are logged and swallowed, so the caller cannot tell whether the file was removed.
        /// </summary>
        public static void WipeFile (string filename, int timesToWrite)
        {
            State.logger.tracein("Wiping file: '{0}'", filename);
            try {

                // A missing file is not an error; it is only logged.
                if (File.Exists(filename))
                {
                    // Set the files attributes to normal
                    // in case it's read-only.
                    File.SetAttributes(filename, FileAttributes.Normal);
        
                    // Calculate the total number of sectors in the file.
                    double sectors = Math.Ceiling(new FileInfo(filename).Length / 512.0);
        
                    // Create a dummy-buffer the size of a sector.
                    byte[] dummyBuffer = new byte[512];
                    
                    RNGCryptoServiceProvider rngCsp = new RNGCryptoServiceProvider();

                    // Caps the passes at 10. Zero or a negative count skips overwriting, but the
                    // file is still truncated, renamed and deleted.
                    timesToWrite = timesToWrite > 10  ? 10 : timesToWrite;                                   //MaxiumIterations=10

                    // Open a FileStream to the file.
                    FileStream inputStream = new FileStream(filename, FileMode.Open, FileAccess.ReadWrite, FileShare.None);

                    // Each pass writes whole 512-byte blocks, so the file can grow. For example, a
                    // 1000-byte file gets 2 blocks, 1024 bytes per pass.
                    for(int currentPass = 0; currentPass < timesToWrite; currentPass++)
                    {
                        State.logger.verbose("Pass #{0}", (currentPass + 1));
                        // Go to the beginning of the stream
                        inputStream.Position = 0;
        
                        // Loop all sectors
                        for (int sectorsWritten = 0; sectorsWritten < sectors; sectorsWritten++)
                        {
                            // Fill the dummy-buffer with random data
                            rngCsp.GetBytes(dummyBuffer);

                            // Write it to the stream
                            inputStream.Write(dummyBuffer, 0, dummyBuffer.Length);
                        }
        
                        // Flush the stream
                        inputStream.Flush();
                    }
                    
                    // Truncate the file to 0 bytes.
                    // This will hide the original file-length if you try to recover the file.
                    inputStream.SetLength(0);
                    
                    // Close the stream.
                    inputStream.Close();
                    rngCsp.Dispose();
        
                    // As an extra precaution I change the dates of the file so the
                    // original dates are hidden if you try to recover the file.
                    DateTime dt = new DateTime(2037, 1, 1, 0, 0, 0);
                
                    // The local setters run first and the UTC setters last, so the final
                    // timestamps treat dt as UTC.
                    File.SetCreationTime(filename, dt);
                    File.SetLastAccessTime(filename, dt);
                    File.SetLastWriteTime(filename, dt);
                    File.SetCreationTimeUtc(filename, dt);
                    File.SetLastAccessTimeUtc(filename, dt);
                    File.SetLastWriteTimeUtc(filename, dt);
                    
                    // Rename the file  
                    string tempName = Path.Combine(Path.GetDirectoryName(filename), Path.GetRandomFileName());
                    // Renamed within the same folder before deletion, so the name that gets
                    // deleted is a random one.
                    File.Move(filename, tempName);
                    
                    // Finally, delete the file
                    File.Delete(tempName);
                }
                else
                {
                    State.logger.verbose("File did not exist.  Our work here is done. '{0}'", filename);
                }
            }
            catch (Exception e) {
                State.logger.warning("Exception wiping temp file: '{0}'.  Exception: {1}", filename, e.Message);
            }
            State.logger.traceout("Done wiping file: '{0}'", filename);
        }
    }
}
