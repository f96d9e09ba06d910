/*
 * Starts a program in the VMware guest with the binder's arguments and options and returns the
 * resulting process as a dataset. The guest call runs through ThreadExecution.Execute with this
 * runtime passed in; an AmAbortException is rethrown unchanged, while any other error becomes an
 * ActivityException.
 */
using System;

using AutoMate.Plugins;
using AutoMate.Plugins.Runtime;
using AutoMate.Resources.Plugins.VmWare;

namespace AutoMate.Plugins.VmWare.Runtime.Activities.GuestOSOps
{
    [ActivityRuntime(Executes = typeof(VmWare.Activities.GuestOSOps.RunProgramActivity))]
    public class RunProgramRuntime : GuestOSRuntime
    {
        protected override void ExecuteStep(ExecuteArgs args)
        {
            VerifyInstallation();

            var binder = args.Binder as Binders.GuestOperations.RunProgramBinder;

            var vm = this.GetClient(binder);

            var returnImmediately = binder.ReturnImmediately;
            var activate = binder.ActivateWindow;
            var timeout = int.Parse(binder.Timeout);
            var resds = binder.ResultDataset;

            var name = binder.RProgramName;
            var arguments = binder.Arguments;

            this.Progress = 30;
            this.Log(R.RunningProgram_f, name);
            // Initialised so proc is definitely assigned before the lambda, which replaces it with
            // the client's result.
            var proc = new Libraries.VMProcess();
            try
            {
                ThreadExecution.Execute(() => {
                    proc = vm.RunProgramInGuest(name, arguments, returnImmediately, activate, timeout);
                }, this);
            }
            catch (AmAbortException)
            {
                // This handler must stay before the general one, so an abort reaches the caller as
                // is instead of being wrapped with E._49002.
                throw;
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
            var ds = new Types.DataSet("Command", "ExitCode", "Id", "Name", "Owner", "StartDateTime");
            // If the client returns null the dataset has columns and no rows; otherwise it holds
            // exactly one row.
            if (proc != null)
            {
                this.Muffle(() => {
                    ds.Rows.Add(ds.CreateRow(proc.Command, proc.ExitCode, proc.Id, proc.Name, proc.Owner, proc.StartDateTime));
                });
            }

            this.Progress = 90;
            this.CreateDataset(resds, ds);
        }
    }
}
