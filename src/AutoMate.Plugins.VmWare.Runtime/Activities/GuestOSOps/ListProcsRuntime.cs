/*
 * Lists the processes running in the VMware guest and returns them as a dataset with one row per
 * process under six fixed columns. The client call sits inside try/finally, so a custom connection
 * is closed before the dataset is built.
 */
using System;
using System.Collections.Generic;

using AutoMate.Plugins;
using AutoMate.Plugins.Runtime;
using AutoMate.Resources.Plugins.VmWare;

namespace AutoMate.Plugins.VmWare.Runtime.Activities.GuestOSOps
{
    [ActivityRuntime(Executes = typeof(VmWare.Activities.GuestOSOps.ListProcsActivity))]
    public class ListProcsRuntime : GuestOSRuntime
    {
        protected override void ExecuteStep(ExecuteArgs args)
        {
            VerifyInstallation();

            var binder = args.Binder as Binders.GuestOperations.ListProcsBinder;

            var vm = this.GetClient(binder);

            var timeout = int.Parse(binder.Timeout);
            var resds = binder.RResultDataset;

            this.Progress = 30;
            this.Log(R.ListingProcs_f, resds);
            List<Libraries.VMProcess> procs;
            try
            {
                procs = vm.ListProcessesInGuest();
            }
            catch (Exception ex)
            {
                throw new ActivityException(E._49002, R.ErrorVmWareFailed_f, ex.Message);
            }
            finally
            {
                if (IsCustomConnection(binder))
                    vm.Disconnect();
            }

            this.Progress = 60;
            // Column order must match the argument order of CreateRow below: Command, ExitCode,
            // Id, Name, Owner, StartDateTime.
            var ds = new Types.DataSet("Command", "ExitCode", "Id", "Name", "Owner", "StartDateTime");
            // A null list yields a dataset with the columns but no rows, which is still stored
            // under the result name.
            if (procs != null)
            {
                foreach (var proc in procs)
                {
                    // Each row is added in its own Muffle call rather than one call around the
                    // whole loop.
                    this.Muffle(() => {
                        ds.Rows.Add(ds.CreateRow(proc.Command, proc.ExitCode, proc.Id, proc.Name, proc.Owner, proc.StartDateTime));
                    });
                }
            }

            this.Progress = 90;
            this.CreateDataset(resds, ds);
        }
    }
}
