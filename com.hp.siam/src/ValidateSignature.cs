using System;
using System.Security.Cryptography.X509Certificates;

namespace com.hp.siam
{
    /// <summary>
    /// Checks the Authenticode signature of a program or firmware file before it is used.
    /// </summary>
    public static class ValidateSignature
    {
        /// <summary>
        /// True only when the file is signed, its signer certificate builds a valid chain on this
        /// machine and the certificate names HP as its owner. Any failure means false.
        /// </summary>
        public static bool CheckIfSignedByHP(string sFilePath)
        {
            State.logger.tracein("sFilePath = '{0}'", sFilePath);
            bool bRet = false;
            try
            {
                X509Certificate2 cert = new X509Certificate2(X509Certificate.CreateFromSignedFile(sFilePath));
                X509Chain chain = new X509Chain();
                if (chain.Build(cert))
                {
                    string sOwner = cert.GetNameInfo(X509NameType.SimpleName, false);
                    bRet = sOwner == "HP Inc." || sOwner.StartsWith("Hewlett-Packard");
                }
                State.logger.verbose("Signer of '{0}' is '{1}'", sFilePath, cert.Subject);
            }
            catch (Exception e)
            {
                State.logger.verbose("No valid signature on '{0}': {1}", sFilePath, e.Message);
            }
            State.logger.traceout("bRet = {0}", bRet);
            return bRet;
        }
    }
}
