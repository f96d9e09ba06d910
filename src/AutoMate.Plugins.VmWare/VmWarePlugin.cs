namespace AutoMate.Plugins.VmWare
{
    /// <summary>The VMware plug-in, as VmWarePluginRuntime's [Plugin] names it.</summary>
    public class VmWarePlugin
    {
    }

    /// <summary>Error codes of the plug-in's ActivityExceptions; the names stand for one code.</summary>
    public enum E
    {
        _49002 = 49002,
        ErrorExecutingOperation = _49002,
        AutomationFailure = _49002
    }

    public enum HostType
    {
        Workstation,
        Server,
        VIServer,
        Player,
        VCenter,
        ESX = VIServer,
        Vi = VIServer,
        Ws = Server
    }

    public enum HostTypeConnection
    {
        ExistingConnection,
        CustomConnection
    }

    public enum CopyFrom
    {
        Guest,
        Host
    }
}
