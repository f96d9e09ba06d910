/*
 * Checks whether a directory exists in the VMware guest and stores the true or false answer in the
 * result variable named by the binder.
 */
using System;

using AutoMate.Plugins;
using AutoMate.Plugins.Runtime;
using AutoMate.Resources.Plugins.VmWare;

namespace AutoMate.Plugins.VmWare.Runtime.Activities.GuestOSOps
{
    [ActivityRuntime(Executes = typeof(VmWare.Activities.GuestOSOps.DoesDirExistActivity))]
    public class DoesDirExistRuntime : GuestOSRuntime
    {
        protected override void ExecuteStep(ExecuteArgs args)
        {
            VerifyInstallation();

            var binder = args.Binder as Binders.GuestOperations.DoesDirExistBinder;

            var vm = this.GetClient(binder);

            var path = binder.RGuestDirectory;
            var resvar = binder.RResultVariable;
            var timeout = int.Parse(binder.Timeout);

            this.Progress = 50;
            this.Log(R.RunningDoesDirExist_f, path, resvar);
            bool exists;
            try
            {
                // The catch always throws, so exists is definitely assigned after the try, as the
                // compiler requires before it is read below.
                exists = vm.DirectoryExistsInGuest(path, timeout);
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

            // Set only after the finally has run, so on a failed check the result variable is left
            // unchanged.
            this.UpdateVariable(resvar, exists);
        }
    }
}
