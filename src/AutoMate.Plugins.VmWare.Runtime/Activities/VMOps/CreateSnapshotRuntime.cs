/*
 * Creates a named snapshot of a VM, with or without memory depending on the binder flag, through
 * the client that the base class resolves for this binder. Client exceptions become an
 * ActivityException that carries only their message. A custom connection is closed in the finally
 * block on both success and failure.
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
	[ActivityRuntime(Executes=typeof(CreateSnapshotActivity))]
	public class CreateSnapshotRuntime : VmWareRuntime
	{
		protected override void ExecuteStep(ExecuteArgs args)
		{
			this.VerifyInstallation();
			CreateSnapshotBinder binder = args.Binder as CreateSnapshotBinder;
			VMwareClient vmWareClient = base.GetVmWareClient(binder);
			string rVmPath = binder.RVmPath;
			string rSnapshotName = binder.RSnapshotName;
			string rSnapshotDescription = binder.RSnapshotDescription;
			bool includeRam = binder.IncludeRam;
			// This parse runs outside the try block, so a bad timeout string surfaces as
			// FormatException rather than an ActivityException.
			int timeout = int.Parse(binder.Timeout);
			int openvmTimeout = int.Parse(binder.OpenVMTimeout);
			base.Progress = 50;
			base.Log(R.CreatingSnapshot_f, rSnapshotName, rVmPath);
			try
			{
				// The argument order is path, name, description, RAM flag, open timeout, then
				// operation timeout. Because the two timeouts are both ints, the compiler would
				// not catch a swap.
				vmWareClient.CreateSnapshot(rVmPath, rSnapshotName, rSnapshotDescription, includeRam, openvmTimeout, timeout);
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
