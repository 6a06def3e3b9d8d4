/*
 * Turns the registered component's managed mode on or off. The constructor runs while State's
 * static fields initialize and sets State.IsManaged to false. SetComponentManagedMode takes the
 * flag from the request parameters and stores it in State.IsManaged. It also writes the flag as
 * the DWORD "Managed" under HKLM SOFTWARE\HP\SIAM\SCCM\<correlation id>, the value the
 * State.IsManaged getter reads back.
 */
using System;
using com.hp.siam.models;
using Microsoft.Win32;



namespace com.hp.siam
{
    public class ManagedMode
    {
        public ManagedMode()
        {
            State.logger.tracein("ManagedMode(), constructor start");
            State.IsManaged = false;
            State.logger.traceout("ManagedMode(), constructor end");
        }

        public bool SetComponentManagedMode(SiamExec data, string correlationIdentifier)
        {
            State.logger.tracein();
            bool sccmSetStatus = false;
            bool isManagedSet = false;
            try
            {              
                foreach (SiamExecParameter parameter in data.Parameters)
                {
                    // Each parameter is checked in order with a case-sensitive comparison, so the
                    // last "True" or "False" wins. Other values are ignored, and when neither
                    // appears, 0 is written while State.IsManaged is left unchanged.
                    if (parameter.Value.Equals("True"))
                    {
                       
                        State.logger.verbose("SetComponentManagedMode(), IsManaged is true");
                        State.IsManaged = true;

                        
                        isManagedSet = true;
                    }
                    else if (parameter.Value.Equals("False"))
                    {
                        
                        State.logger.verbose("SetComponentManagedMode(), IsManaged is false");
                        State.IsManaged = false;

                        isManagedSet = false;
                    }
                }


                string keyPath = string.Format(@"SOFTWARE\HP\SIAM\SCCM\{0}", correlationIdentifier);

                // Only a return of 0 from WinRegistry.Write counts as success, and that is the
                // only path that returns true.
                if ((WinRegistry.Write<Int32>(RegistryHive.LocalMachine, keyPath, "Managed", isManagedSet ? 1 : 0)) == 0)
                {
                    sccmSetStatus = true;
                    State.logger.verbose("Success in setting WinRegistry.Write()");
                }
                else
                {
                    sccmSetStatus = false;
                    State.logger.verbose("Failed in setting WinRegistry.Write()");
                }
            }
            catch (InvalidOperationException)
            {
                // Only InvalidOperationException is caught; the method then returns false, and
                // other exceptions reach the caller.
                State.logger.verbose("InvalidOperationException"); 
                // State is registered, so this should not happen.
            }
            State.logger.traceout();
            return sccmSetStatus;
        }
    }
}
