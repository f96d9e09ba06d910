// Stand-in for the VMWareTasks wrapper over VMware's VIX API: a VMware host. No hypervisor or server is reached;
// a virtual machine is its .vmx file, and its state is kept per full path for the life of the process.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace AutoMate.Plugins.VmWare.Runtime.Libraries.Core
{
    public class VMWareVirtualHost
    {
        internal static readonly ConcurrentDictionary<string, VMWareVirtualMachine> Machines = new ConcurrentDictionary<string, VMWareVirtualMachine>();

        public bool IsConnected { get; private set; }

        /// <summary>
        /// The timeout is ignored here because the flag is set at once, whereas VMWareTasks waits
        /// up to that many seconds for the VIX connect job.
        /// </summary>
        public void ConnectToVMWareWorkstation(int timeout)
        {
            IsConnected = true;
        }

        public void ConnectToVMWarePlayer(int timeout)
        {
            IsConnected = true;
        }

        /// <summary>
        /// The user name and password are ignored here, unlike VMWareTasks, which passes them to
        /// VIX to log in to the server.
        /// </summary>
        public void ConnectToVMWareServer(string hostName, string username, string password, int timeout)
        {
            ConnectToServer(hostName);
        }

        public void ConnectToVMWareVIServer(string hostName, string username, string password, int timeout)
        {
            ConnectToServer(hostName);
        }

        private void ConnectToServer(string hostName)
        {
            if (string.IsNullOrEmpty(hostName))
                throw new ArgumentException("No server to connect to was given.");
            IsConnected = true;
        }

        public void Disconnect()
        {
            IsConnected = false;
        }

        public VMWareVirtualMachine Open(string fileName, int timeout)
        {
            CheckConnected();
            string path = Path.GetFullPath(fileName);
            if (!File.Exists(path))
                throw new FileNotFoundException("The virtual machine " + path + " does not exist.", path);
            return Machines.GetOrAdd(path, p => new VMWareVirtualMachine(p));
        }

        public void Register(string fileName, int timeout)
        {
            Open(fileName, timeout).IsRegistered = true;
        }

        public void Unregister(string fileName, int timeout)
        {
            VMWareVirtualMachine vm = Open(fileName, timeout);
            if (!vm.IsRegistered)
                throw new InvalidOperationException("The virtual machine " + vm.PathName + " is not registered.");
            vm.IsRegistered = false;
        }

        public IEnumerable<VMWareVirtualMachine> RegisteredVirtualMachines
        {
            get { return VirtualMachines(vm => vm.IsRegistered); }
        }

        public IEnumerable<VMWareVirtualMachine> RunningVirtualMachines
        {
            get { return VirtualMachines(vm => vm.IsRunning); }
        }

        private IEnumerable<VMWareVirtualMachine> VirtualMachines(Func<VMWareVirtualMachine, bool> which)
        {
            CheckConnected();
            return Machines.Values.Where(vm => File.Exists(vm.PathName) && which(vm)).OrderBy(vm => vm.PathName).ToList();
        }

        private void CheckConnected()
        {
            if (!IsConnected)
                throw new InvalidOperationException("The VMware host is not connected.");
        }
    }
}
