// Stand-in for the VMWareTasks wrapper over VMware's VIX API: a VM's snapshots, a tree kept with the VM.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VixCOM;

namespace AutoMate.Plugins.VmWare.Runtime.Libraries.Core
{
    public class VMWareSnapshot
    {
        private readonly VMWareVirtualMachine vm;

        internal VMWareSnapshot(VMWareVirtualMachine vm, VMWareSnapshot parent, string displayName, string description, int powerState)
        {
            this.vm = vm;
            Parent = parent;
            DisplayName = displayName;
            Description = description;
            PowerState = powerState;
            ChildSnapshots = new List<VMWareSnapshot>();
        }

        public string DisplayName { get; private set; }

        public string Description { get; private set; }

        /// <summary>The VM's power when the snapshot was taken with its memory; else powered off.</summary>
        public int PowerState { get; private set; }

        public bool IsReplayable { get { return false; } }

        internal VMWareSnapshot Parent { get; private set; }

        public List<VMWareSnapshot> ChildSnapshots { get; private set; }

        /// <summary>The names from the root snapshot down to this one.</summary>
        public string Path
        {
            get { return Parent == null ? DisplayName : Parent.Path + "/" + DisplayName; }
        }

        internal List<VMWareSnapshot> Siblings
        {
            get { return Parent == null ? vm.RootSnapshots : Parent.ChildSnapshots; }
        }

        public void RevertToSnapshot(int timeout)
        {
            vm.CurrentSnapshot = this;
            vm.SetPower(PowerState);
        }

        /// <summary>Removes the snapshot; its children become its parent's.</summary>
        public void RemoveSnapshot(int timeout)
        {
            List<VMWareSnapshot> siblings = Siblings;
            int index = siblings.IndexOf(this);
            siblings.RemoveAt(index);
            foreach (VMWareSnapshot child in ChildSnapshots)
                child.Parent = Parent;
            siblings.InsertRange(index, ChildSnapshots);
            if (vm.CurrentSnapshot == this)
                vm.CurrentSnapshot = Parent;
        }
    }

    /// <summary>The snapshots at the root of a VM's tree.</summary>
    public class VMWareRootSnapshotCollection : IEnumerable<VMWareSnapshot>
    {
        private readonly VMWareVirtualMachine vm;

        internal VMWareRootSnapshotCollection(VMWareVirtualMachine vm)
        {
            this.vm = vm;
        }

        /// <summary>Takes a snapshot as a child of the current one, and makes it current.</summary>
        public void CreateSnapshot(string name, string description, int flags, int timeout)
        {
            int powerState = (flags & Constants.VIX_SNAPSHOT_INCLUDE_MEMORY) != 0 ? vm.PowerState : VMWareVirtualMachine.PoweredOff;
            VMWareSnapshot snapshot = new VMWareSnapshot(vm, vm.CurrentSnapshot, name, description, powerState);
            snapshot.Siblings.Add(snapshot);
            vm.CurrentSnapshot = snapshot;
        }

        /// <summary>The snapshot of that name anywhere in the tree, or null.</summary>
        public VMWareSnapshot GetNamedSnapshot(string name)
        {
            return All(vm.RootSnapshots).FirstOrDefault(s => s.DisplayName == name);
        }

        private static IEnumerable<VMWareSnapshot> All(IEnumerable<VMWareSnapshot> snapshots)
        {
            return snapshots.SelectMany(s => new[] { s }.Concat(All(s.ChildSnapshots)));
        }

        public IEnumerator<VMWareSnapshot> GetEnumerator()
        {
            return vm.RootSnapshots.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
