// Stand-in for AutoMate's plug-in SDK: the attribute and exceptions the plug-in uses.
using System;

namespace AutoMate.Plugins
{
    [AttributeUsage(AttributeTargets.Class)]
    public class PluginAttribute : Attribute
    {
        public Type DefinedBy { get; set; }
    }

    public class ActivityException : Exception
    {
        public ActivityException(Enum code, string format, params object[] args)
            : base(args.Length == 0 ? format : string.Format(format, args)) { }
    }

    public class MissingRequiredParameterException : Exception
    {
        public MissingRequiredParameterException(string parameter)
            : base("Missing required parameter " + parameter + ".") { }
    }

    public class SessionInUseException : Exception
    {
        public SessionInUseException(string session)
            : base("Session " + session + " is already in use.") { }
    }

    public class SyntaxException : Exception
    {
        public SyntaxException(string parameter)
            : base("Wrong syntax in parameter " + parameter + ".") { }
    }

    public class AmAbortException : Exception
    {
    }
}
