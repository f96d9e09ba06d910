/*
 * Looks up the VMware client stored under the binder's session name, disconnects it, and then
 * removes that name from the session store.
 */
using AutoMate.Plugins;
using AutoMate.Plugins.Runtime;
using AutoMate.Plugins.VmWare;
using AutoMate.Plugins.VmWare.Activities.VMOps;
using AutoMate.Plugins.VmWare.Binders;
using AutoMate.Plugins.VmWare.Runtime.Libraries;
using AutoMate.Resources.Plugins.VmWare;
using System;

namespace AutoMate.Plugins.VmWare.Runtime.Activities.VMOps
{
	[ActivityRuntime(Executes=typeof(DisconnectActivity))]
	public class DisconnectRuntime : VmWareRuntime
	{
		protected override void ExecuteStep(ExecuteArgs args)
		{
			this.VerifyInstallation();
			DisconnectBinder binder = args.Binder as DisconnectBinder;
			// The explicit cast throws InvalidCastException if the stored session object is not a
			// VMwareClient.
			VMwareClient sessionObject = (VMwareClient)base.GetSession(binder.SessionName);
			base.Progress = 50;
			base.Log(R.DisconnectingVm_f, binder.SessionName);
			// Disconnect runs before RemoveSession. If Disconnect throws, the session entry stays
			// registered.
			sessionObject.Disconnect();
			sessionObject = null;
			base.RemoveSession(binder.SessionName);
		}
	}
}
