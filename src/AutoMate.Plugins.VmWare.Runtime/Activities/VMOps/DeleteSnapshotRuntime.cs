/*
 * Deletes a named snapshot of the VM at RVmPath, using a client from GetVmWareClient, with
 * separate open and operation timeouts parsed from the binder. Failures become an
 * ActivityException.
 */
using System;
using AutoMate.Plugins.VmWare.Binders;
using AutoMate.Plugins.VmWare.Runtime.Libraries;
using AutoMate.Plugins.Runtime;
using VmWare=AutoMate.Plugins.VmWare;
using R=AutoMate.Resources.Plugins.VmWare.R;

namespace AutoMate.Plugins.VmWare.Runtime.Activities.VMOps
{
    [ActivityRuntime(Executes =typeof(AutoMate.Plugins.VmWare.Activities.VMOps.DeleteSnapshotActivity))]
    public class DeleteSnapshotRuntime : VmWareRuntime
    {
    
        protected override void ExecuteStep(ExecuteArgs args)
        {
            VerifyInstallation();

            DeleteSnapshotBinder binder = args.Binder as DeleteSnapshotBinder;

            //VIX
            VMwareClient client = GetVmWareClient(binder);
            
            string vmxPath = binder.RVmPath;
            string snapshotname = binder.RSnapshotName;
            int timeout = int.Parse(binder.Timeout);
            // Both timeouts are parsed before the try, so non-numeric text throws FormatException
            // before the finally can disconnect the client.
            int openTimeout = int.Parse(binder.OpenVMTimeout);  

            Progress = 50;
            Log(R.DeletingSnapshot_f, snapshotname,vmxPath);
            
            try
            {
                // Argument order is path, name, open timeout, then operation timeout.
                client.DeleteSnapshot(vmxPath, snapshotname,openTimeout,timeout);
            }
            catch (Exception ex)
            { 
                throw new ActivityException(VmWare.E.ErrorExecutingOperation ,R.ErrorVmWareFailed_f,ex.Message);
            }
            finally
            {
                // Runs after success or failure when IsCustomConnection holds for the binder.
                if (IsCustomConnection(binder)) client.Disconnect();
                
            }
        }
       
    }
}
