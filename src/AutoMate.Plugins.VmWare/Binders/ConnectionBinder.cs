namespace AutoMate.Plugins.VmWare.Binders
{
    /// <summary>The values of a step that reaches VMware: a session made by Connect, or its own connection. Timeouts are seconds; "0" is VMware's default.</summary>
    public class ConnectionBinder
    {
        public string SessionName { get; set; }
        public HostTypeConnection HostTypeConnection { get; set; }
        public HostType HostType { get; set; }
        public string Hostname { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string ConnectionTimeout { get; set; } = "0";
    }
}
