using System;
using System.IO;
using System.Linq;
using AutoMate.Plugins.Runtime;
using AutoMate.Plugins.VmWare.Binders;
using Xunit;

// The VMs' state, the guest's environment and its processes are the whole process's: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AutoMate.Plugins.VmWare.Tests
{
    /// <summary>Runs steps as the host does, on one task, over .vmx files in a folder of the test's own.</summary>
    public abstract class StepTest : IDisposable
    {
        protected const string Session = "VMwareSession1";
        protected readonly AmTask Task = new AmTask();
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder, and Dispose
        /// removes it.
        /// </summary>
        protected readonly string Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        protected string Vmx(string name = "vm")
        {
            string path = Path.Combine(Dir, name + ".vmx");
            // VmStepTests reads these back as CPUCount 2 and MemorySize 1024.
            File.WriteAllText(path, "numvcpus = \"2\"\nmemsize = \"1024\"\n");
            return path;
        }

        protected void Run<TActivity>(ConnectionBinder binder)
        {
            // The default session is used unless the binder names one. ExecuteArgs gets the same
            // name.
            binder.SessionName = binder.SessionName ?? Session;
            Task.Run(typeof(TActivity), new ExecuteArgs { Binder = binder, SessionName = binder.SessionName });
        }

        /// <summary>One column of a dataset, a value a row.</summary>
        protected string[] Rows(string dataset, string column)
        {
            var ds = Task.Datasets[dataset];
            int i = Array.IndexOf(ds.Columns, column);
            return ds.Rows.Select(r => Convert.ToString(r[i])).ToArray();
        }

        public void Dispose()
        {
            // Files a step writes outside Dir, such as temp files, are left behind.
            Directory.Delete(Dir, true);
        }
    }
}
