// Stand-in for AutoMate's plug-in SDK: the runtime base and the host's part that runs a step.
// The real host program (AutoMate) is not rebuilt; AmTask does only what a task needs to run steps.
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMate.Plugins.Types;

namespace AutoMate.Plugins.Runtime
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityRuntimeAttribute : Attribute
    {
        public Type Executes { get; set; }
    }

    public class Parameters : Dictionary<string, string>
    {
        public bool GetBoolean(string name)
        {
            string value;
            return TryGetValue(name, out value) && bool.Parse(value);
        }
    }

    public class ExecuteArgs
    {
        public ExecuteArgs()
        {
            Parameters = new Parameters();
        }

        public object Binder { get; set; }

        public string SessionName { get; set; }

        public Parameters Parameters { get; private set; }
    }

    public static class ThreadExecution
    {
        // AutoMate runs the action where the task can abort it; the stand-in runs it in place.
        public static void Execute(Action action, AmRuntime runtime)
        {
            action();
        }
    }

    /// <summary>A running task: the host's way in. Its sessions, variables and datasets outlive each step.</summary>
    public class AmTask
    {
        public AmTask()
        {
            Sessions = new Dictionary<string, object>();
            Variables = new Dictionary<string, object>();
            Datasets = new Dictionary<string, DataSet>();
        }

        public Dictionary<string, object> Sessions { get; private set; }

        public Dictionary<string, object> Variables { get; private set; }

        public Dictionary<string, DataSet> Datasets { get; private set; }

        /// <summary>Runs one step: the runtime class whose [ActivityRuntime] executes the activity.</summary>
        public void Run(Type activity, ExecuteArgs args)
        {
            Type runtimeType = activity.Assembly.GetTypes().Single(t => t.GetCustomAttributes(typeof(ActivityRuntimeAttribute), false)
                .Cast<ActivityRuntimeAttribute>().Any(a => a.Executes == activity));
            AmRuntime runtime = (AmRuntime)Activator.CreateInstance(runtimeType);
            runtime.Task = this;
            runtime.Execute(args);
        }
    }

    public class AmRuntime
    {
        internal AmTask Task { get; set; }

        public int Progress { get; set; }

        internal void Execute(ExecuteArgs args)
        {
            ExecuteStep(args);
        }

        protected virtual void ExecuteStep(ExecuteArgs args)
        {
        }

        protected void VerifyInstallation()
        {
            if (!GetType().Assembly.GetTypes().Any(t => t.IsDefined(typeof(PluginAttribute), false)))
                throw new InvalidOperationException("The plug-in " + GetType().Assembly.GetName().Name + " is not installed.");
        }

        protected void Log(string format, params object[] args)
        {
            Console.WriteLine(args.Length == 0 ? format : string.Format(format, args));
        }

        protected void AddSession(string name, object session)
        {
            AddSession(name, session, true);
        }

        // The flag is the host's own (whether the task may dispose of the session); the stand-in keeps every session until RemoveSession.
        protected void AddSession(string name, object session, bool dispose)
        {
            Task.Sessions.Add(name, session);
        }

        protected object GetSession(string name)
        {
            object session;
            if (!Task.Sessions.TryGetValue(name, out session))
                throw new InvalidOperationException("Session " + name + " does not exist.");
            return session;
        }

        protected bool ContainsSession(string name)
        {
            return Task.Sessions.ContainsKey(name);
        }

        protected void RemoveSession(string name)
        {
            Task.Sessions.Remove(name);
        }

        protected void UpdateVariable(string name, object value)
        {
            Task.Variables[name] = value;
        }

        protected void CreateDataset(string name, DataSet dataset)
        {
            Task.Datasets[name] = dataset;
        }

        // Runs the action and logs, rather than throws, its failure.
        protected void Muffle(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Log(ex.Message);
            }
        }
    }
}
