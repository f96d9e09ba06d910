/*
 * Ends a process in the VMware guest by its numeric id, which must parse as an unsigned integer
 * before any guest call is made.
 */
using System;

using AutoMate.Plugins;
using AutoMate.Plugins.Runtime;
using AutoMate.Resources.Plugins.VmWare;

namespace AutoMate.Plugins.VmWare.Runtime.Activities.GuestOSOps
{
    [ActivityRuntime(Executes = typeof(VmWare.Activities.GuestOSOps.KillProcActivity))]
    public class KillProcRuntime : GuestOSRuntime
    {
        protected override void ExecuteStep(ExecuteArgs args)
        {
            VerifyInstallation();

            var binder = args.Binder as Binders.GuestOperations.KillProcBinder;

            var vm = this.GetClient(binder);

            var timeout = int.Parse(binder.Timeout);

            this.Progress = 30;

            uint proc;
            // TryParse accepts only 0 to 4294967295: "1234" becomes 1234, while "-5", "12a" or an
            // empty string raise a SyntaxException naming PROCESSID.
            if (!uint.TryParse(binder.RProcessId, out proc))
                throw new SyntaxException("PROCESSID");

            this.Log(R.KillingProc_f, proc);

            this.Progress = 60;
            try
            {
                // The timeout goes to the client as given; any failure surfaces as an
                // ActivityException with E._49002.
                vm.KillProcessInGuest(proc, timeout);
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
        }
    }
}
