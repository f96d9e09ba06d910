/*
 * Clones a VM through the VMwareClient that the base class resolves for this binder, setting
 * progress to 30, 50 and 90 around the call. A clone failure is rethrown as an ActivityException
 * that carries only the inner message. If the base class reports a custom connection, the client
 * is disconnected in the finally block, whether the clone succeeded or failed.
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
	[ActivityRuntime(Executes=typeof(CloneActivity))]
	public class CloneRuntime : VmWareRuntime
	{
		protected override void ExecuteStep(ExecuteArgs args)
		{
			this.VerifyInstallation();
			CloneBinder binder = args.Binder as CloneBinder;
			base.Progress = 30;
			VMwareClient vmWareClient = base.GetVmWareClient(binder);
			string rVmPath = binder.RVmPath;
			string rDestVmPath = binder.RDestVmPath;
			bool linked = binder.Linked;
			// Both timeouts are parsed before the try block, so a non-numeric value throws
			// FormatException directly and is not wrapped by the catch below.
			int timeout = int.Parse(binder.Timeout);
			int openvmTimeout = int.Parse(binder.OpenVMTimeout);
			base.Progress = 50;
			base.Log(R.CloningVm_f, rVmPath);
			try
			{
				// The open timeout comes before the operation timeout. Both are ints, so swapping
				// them would still compile.
				vmWareClient.Clone(rVmPath, rDestVmPath, linked, openvmTimeout, timeout);
			}
			catch (Exception ex)
			{
				throw new ActivityException(VmWare.E.AutomationFailure, R.ErrorVmWareFailed_f, ex.Message);
			}
			finally
			{
				if (base.IsCustomConnection(binder))
				{
					vmWareClient.Disconnect();
				}
			}
			base.Progress = 90;
		}
	}
}
