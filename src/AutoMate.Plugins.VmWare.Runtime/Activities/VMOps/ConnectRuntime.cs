/*
 * Opens a new VMware connection and stores the client under the step's session name. Later steps
 * can then look the client up by that name. The name is checked first, the hostname is required
 * only for Vi and Ws host types, and a failed connect is rethrown as an ActivityException before
 * the client is ever registered.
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
	[ActivityRuntime(Executes=typeof(ConnectActivity))]
	public class ConnectRuntime : VmWareRuntime
	{
		protected override void ExecuteStep(ExecuteArgs args)
		{
			this.VerifyInstallation();
			ConnectBinder binder = args.Binder as ConnectBinder;
			// This check runs before any connection attempt, so a duplicate session name fails
			// without contacting a host.
			if (base.ContainsSession(args.SessionName))
			{
				throw new SessionInUseException(args.SessionName);
			}
			base.Progress = 30;
			base.Log(R.ConnectingVm_f, args.SessionName);
			HostType hostType = binder.HostType;
			string hostname = binder.Hostname;
			// Host types other than Vi and Ws get past this check even with a null or empty
			// hostname.
			if (string.IsNullOrEmpty(hostname) && (hostType == HostType.Vi || hostType == HostType.Ws))
			{
				throw new MissingRequiredParameterException("SERVER");
			}
			string username = binder.Username;
			string password = binder.Password;
			int timeout = int.Parse(binder.ConnectionTimeout);
			base.Log(R.ConnectingTo_f, hostType);
			VMwareClient vmWareClient = new VMwareClient();
			try
			{
				vmWareClient.ConnectVMWare(hostType, hostname, username, password, timeout);
			}
			catch (Exception ex)
			{
				throw new ActivityException(VmWare.E.AutomationFailure, ex.Message);
			}
			base.Progress = 60;
			// This line is reached only when ConnectVMWare returned without throwing, so only a
			// connected client is stored.
			base.AddSession(args.SessionName, vmWareClient, false);
		}
	}
}
