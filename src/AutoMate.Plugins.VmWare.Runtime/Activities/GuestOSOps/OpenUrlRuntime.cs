using System;

using AutoMate.Plugins;
using AutoMate.Plugins.Runtime;
using AutoMate.Resources.Plugins.VmWare;

namespace AutoMate.Plugins.VmWare.Runtime.Activities.GuestOSOps
{
    [ActivityRuntime(Executes = typeof(VmWare.Activities.GuestOSOps.OpenUrlActivity))]
    public class OpenUrlRuntime : GuestOSRuntime
    {
        protected override void ExecuteStep(ExecuteArgs args)
        {
            VerifyInstallation();

            var binder = args.Binder as Binders.GuestOperations.OpenUrlBinder;

            var vm = this.GetClient(binder);

            var timeout = int.Parse(binder.Timeout);
            var url = binder.RUrl;

            this.Log(R.OpeningUrl_f, url);
            this.Progress = 50;
            try
            {
                vm.OpenUrlInGuest(url, timeout);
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
