using System;
using AutoMate.Plugins.Runtime;
using AutoMate.Plugins.VmWare.Binders;
using AutoMate.Plugins.VmWare.Runtime.Libraries;
using R = AutoMate.Resources.Plugins.VmWare.R;

namespace AutoMate.Plugins.VmWare.Runtime
{
    /// <summary>The base of the plug-in's runtimes: the VMware client a step works through.</summary>
    public abstract class VmWareRuntime : AmRuntime
    {
        /// <summary>The session's client for an existing connection; else a new client connected with the binder's host values.</summary>
        protected VMwareClient GetVmWareClient(ConnectionBinder binder)
        {
            if (!IsCustomConnection(binder))
                return GetSession(binder.SessionName) as VMwareClient;

            VMwareClient client = new VMwareClient();

            Log(R.ConnectingTo_f, binder.HostType);

            try
            {
                client.ConnectVMWare(binder.HostType, binder.Hostname, binder.Username, binder.Password, int.Parse(binder.ConnectionTimeout));
            }
            catch (Exception ex)
            {
                throw new ActivityException(E.AutomationFailure, R.ErrorVmWareFailed_f, ex.Message);
            }

            return client;
        }

        protected bool IsCustomConnection(ConnectionBinder binder)
        {
            return binder.HostTypeConnection == HostTypeConnection.CustomConnection;
        }
    }
}
