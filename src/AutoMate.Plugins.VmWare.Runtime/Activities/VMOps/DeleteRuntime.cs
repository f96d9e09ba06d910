/*
 * Deletes a VM through the client that the base class resolves for this binder, and passes
 * deleteDiskFiles through to the client. Client exceptions are rethrown as an ActivityException
 * that carries only their message. When the binder uses a custom connection, the finally block
 * disconnects it either way.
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
	[ActivityRuntime(Executes=typeof(DeleteActivity))]
	public class DeleteRuntime : VmWareRuntime
	{
		protected override void ExecuteStep(ExecuteArgs args)
		{
			this.VerifyInstallation();
			DeleteBinder binder = args.Binder as DeleteBinder;
			VMwareClient vmWareClient = base.GetVmWareClient(binder);
			string rVmPath = binder.RVmPath;
			bool deleteDiskFiles = binder.DeleteDiskFiles;
			int timeout = int.Parse(binder.Timeout);
			int openvmTimeout = int.Parse(binder.OpenVMTimeout);
			base.Progress = 50;
			base.Log(R.DeletingVm_f, rVmPath);
			try
			{
				// The argument order is path, disk flag, open timeout, then operation timeout.
				// Both timeouts are ints, so reordering them would still compile.
				vmWareClient.Delete(rVmPath, deleteDiskFiles, openvmTimeout, timeout);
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
		}
	}
}
