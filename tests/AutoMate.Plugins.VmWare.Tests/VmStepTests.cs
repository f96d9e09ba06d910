/*
 * Tests the VMware steps end to end against one VM file, registered anew for each test. The
 * constructor writes vm.vmx in the test's own folder, opens the default session and registers the
 * file. Each test then runs steps through Run and reads the results back from the datasets that
 * the listing steps fill. Rows are matched by their PathName, so the order of a listing never
 * matters.
 */
using System;
using System.IO;
using System.Linq;
using AutoMate.Plugins.VmWare.Activities.VMOps;
using AutoMate.Plugins.VmWare.Binders;
using AutoMate.Plugins.VmWare.Runtime.Libraries;
using Xunit;

namespace AutoMate.Plugins.VmWare.Tests
{
    public class VmStepTests : StepTest
    {
        /// <summary>
        /// Power states are strings because Rows converts each cell with Convert.ToString before it
        /// is compared.
        /// </summary>
        private const string Off = "2", On = "8", Suspended = "32", Paused = "520";
        private readonly string vm;

        public VmStepTests()
        {
            // The file holds 2 CPUs and 1024 of memory, which the ListRunning test expects to see
            // listed back.
            vm = Vmx();
            // The binder names no session, so Run sets the default one; later steps that name none
            // use this same connection.
            Run<ConnectActivity>(new ConnectBinder());
            Run<RegisterActivity>(new RegisterBinder { RVmPath = vm });
        }

        private string[] Registered()
        {
            // The listing is run again on every call, so it reflects the steps run since the last
            // one.
            Run<ListRegisteredActivity>(new ListRegisteredBinder { RResultDataset = "vms" });
            return Rows("vms", "PathName");
        }

        private string Power()
        {
            // Registered has just refilled "vms", so this row index fits the PowerState column of
            // the same listing; if the vm is not listed, the index is -1 and the next line throws.
            int row = Array.IndexOf(Registered(), vm);
            return Rows("vms", "PowerState")[row];
        }

        private void PowerOn()
        {
            Run<PowerOnActivity>(new PowerOnBinder { RVmPath = vm });
        }

        /// <summary>
        /// Fills "snaps", so the caller can read other columns of the same listing afterwards, as
        /// the snapshot test does with PowerState.
        /// </summary>
        private string[] Snapshots(string column)
        {
            Run<ListSnapshotsActivity>(new ListSnapshotsBinder { RVmPath = vm, RResultDataset = "snaps" });
            return Rows("snaps", column);
        }

        [Fact]
        public void Connect_opens_a_session_that_Disconnect_closes()
        {
            // The client is taken before disconnecting, so the test can show that the object
            // itself stops working, not just that the session is gone.
            var client = (VMwareClient)Task.Sessions[Session];
            Run<DisconnectActivity>(new DisconnectBinder());
            Assert.Empty(Task.Sessions);
            Assert.Throws<InvalidOperationException>(() => client.ListRunningVirtualMachines());
        }

        [Fact]
        public void PowerOn_then_ListRunning_holds_the_vm_with_its_cpus_and_memory()
        {
            PowerOn();
            Run<ListRunningActivity>(new ListRunningBinder { RResultDataset = "ds" });
            int row = Array.IndexOf(Rows("ds", "PathName"), vm);
            Assert.Equal("2", Rows("ds", "CPUCount")[row]);
            Assert.Equal("1024", Rows("ds", "MemorySize")[row]);
        }

        [Fact]
        public void PowerOff_hard_and_soft_through_the_guest()
        {
            PowerOn();
            Run<PowerOffActivity>(new PowerOffBinder { RVmPath = vm });
            Assert.Equal(Off, Power());
            // The first power-off left the vm off, so it must run again before the soft case can
            // be tried.
            PowerOn();
            Run<PowerOffActivity>(new PowerOffBinder { RVmPath = vm, SoftPowerCycle = true });
            Assert.Equal(Off, Power());
        }

        [Fact]
        public void Suspend_suspends_a_running_vm()
        {
            PowerOn();
            Run<SuspendActivity>(new SuspendBinder { RVmPath = vm });
            Assert.Equal(Suspended, Power());
        }

        [Fact]
        public void Pause_then_Resume()
        {
            PowerOn();
            Run<PauseActivity>(new PauseBinder { RVmPath = vm });
            Assert.Equal(Paused, Power());
            Run<ResumeActivity>(new ResumeBinder { RVmPath = vm });
            Assert.Equal(On, Power());
        }

        [Fact]
        public void Reset_hard_and_soft_runs_a_paused_vm_again()
        {
            PowerOn();
            foreach (bool soft in new[] { false, true })
            {
                // Pausing again on each pass makes both reset kinds start from the same paused
                // state.
                Run<PauseActivity>(new PauseBinder { RVmPath = vm });
                Run<ResetActivity>(new ResetBinder { RVmPath = vm, SoftPowerCycle = soft });
                Assert.Equal(On, Power());
            }
        }

        [Fact]
        public void Register_lists_the_vm_until_Unregister()
        {
            string other = Vmx("other");
            Run<RegisterActivity>(new RegisterBinder { RVmPath = other });
            Assert.Contains(other, Registered());
            Run<UnregisterActivity>(new UnregisterBinder { RVmPath = other });
            Assert.DoesNotContain(other, Registered());
        }

        [Fact]
        public void Delete_removes_the_disk_files_only_when_asked()
        {
            foreach (bool disks in new[] { false, true })
            {
                // The names become "delFalse" and "delTrue", so the two passes do not touch each
                // other's files; the .vmdk sits beside the .vmx with the same stem.
                string vmx = Vmx("del" + disks), vmdk = Path.ChangeExtension(vmx, ".vmdk");
                File.WriteAllText(vmdk, "disk");
                Run<DeleteActivity>(new DeleteBinder { RVmPath = vmx, DeleteDiskFiles = disks });
                Assert.False(File.Exists(vmx));
                Assert.Equal(!disks, File.Exists(vmdk));
            }
        }

        [Fact]
        public void InstallTools_powers_the_vm_on()
        {
            Run<InstallToolsActivity>(new InstallToolsBinder { RVmPath = vm });
            Assert.Equal(On, Power());
        }

        [Fact]
        public void Clone_full_copies_the_disks_linked_does_not_and_Register_takes_the_clone()
        {
            // A disk file beside the source gives a full clone something to copy, which the linked
            // clone then must not have.
            File.WriteAllText(Path.ChangeExtension(vm, ".vmdk"), "disk");
            foreach (bool linked in new[] { false, true })
            {
                // The clone paths differ by pass: "cloneFalse.vmx" and "cloneTrue.vmx".
                string clone = Path.Combine(Dir, "clone" + linked + ".vmx");
                Run<CloneActivity>(new CloneBinder { RVmPath = vm, RDestVmPath = clone, Linked = linked });
                Assert.Equal(!linked, File.Exists(Path.ChangeExtension(clone, ".vmdk")));
                Run<RegisterActivity>(new RegisterBinder { RVmPath = clone });
                Assert.Contains(clone, Registered());
            }
        }

        [Fact]
        public void CreateSnapshot_twice_lists_the_second_as_the_firsts_child()
        {
            PowerOn();
            Run<CreateSnapshotActivity>(new CreateSnapshotBinder { RVmPath = vm, RSnapshotName = "a", IncludeRam = true });
            Run<CreateSnapshotActivity>(new CreateSnapshotBinder { RVmPath = vm, RSnapshotName = "b" });
            // "a/b" shows that b was taken while a was current, so b is listed under a.
            Assert.Equal(new[] { "a", "a/b" }, Snapshots("Path"));
            // Only a holds RAM, so b lists as off even though the vm was running when it was
            // taken.
            Assert.Equal(new[] { On, Off }, Rows("snaps", "PowerState"));
        }

        [Fact]
        public void DeleteSnapshot_hands_its_children_to_its_parent()
        {
            // Both snapshots are taken with the vm off; deleting a leaves b with the root path
            // "b".
            Run<CreateSnapshotActivity>(new CreateSnapshotBinder { RVmPath = vm, RSnapshotName = "a" });
            Run<CreateSnapshotActivity>(new CreateSnapshotBinder { RVmPath = vm, RSnapshotName = "b" });
            Run<DeleteSnapshotActivity>(new DeleteSnapshotBinder { RVmPath = vm, RSnapshotName = "a" });
            Assert.Equal(new[] { "b" }, Snapshots("Path"));
            var unknown = Assert.Throws<ActivityException>(() => Run<DeleteSnapshotActivity>(new DeleteSnapshotBinder { RVmPath = vm, RSnapshotName = "a" }));
            Assert.Contains("snapshot a does not exist", unknown.Message);
        }

        [Fact]
        public void RevertToSnapshot_sets_the_power_the_snapshot_holds()
        {
            // "off" is taken before the power-on and "on" after it with RAM, so each revert has a
            // different power state to restore.
            Run<CreateSnapshotActivity>(new CreateSnapshotBinder { RVmPath = vm, RSnapshotName = "off" });
            PowerOn();
            Run<CreateSnapshotActivity>(new CreateSnapshotBinder { RVmPath = vm, RSnapshotName = "on", IncludeRam = true });
            Run<RevertToSnapshotActivity>(new RevertToSnapshotBinder { RVmPath = vm, RSnapshotName = "off" });
            Assert.Equal(Off, Power());
            Run<RevertToSnapshotActivity>(new RevertToSnapshotBinder { RVmPath = vm, RSnapshotName = "on" });
            Assert.Equal(On, Power());
            Assert.Throws<ActivityException>(() => Run<RevertToSnapshotActivity>(new RevertToSnapshotBinder { RVmPath = vm, RSnapshotName = "none" }));
            // A failed revert leaves the power state as the last good revert set it.
            Assert.Equal(On, Power());
        }

        [Fact]
        public void A_custom_connection_runs_a_step_on_its_own()
        {
            // The session name "none" is given, so Run keeps it; the step connects by itself, and
            // the single session left is the constructor's.
            Run<PowerOnActivity>(new PowerOnBinder { RVmPath = vm, SessionName = "none", HostTypeConnection = HostTypeConnection.CustomConnection });
            Assert.Equal(On, Power());
            Assert.Single(Task.Sessions);
        }

        [Fact]
        public void Connect_needs_a_server_for_Vi_and_Ws_and_a_free_session_name()
        {
            Assert.Throws<MissingRequiredParameterException>(() => Run<ConnectActivity>(new ConnectBinder { SessionName = "vi", HostType = HostType.Vi }));
            Assert.Throws<MissingRequiredParameterException>(() => Run<ConnectActivity>(new ConnectBinder { SessionName = "ws", HostType = HostType.Ws }));
            // The default host type needs no server, as the constructor's connect shows, but the
            // constructor already holds the default session name.
            Assert.Throws<SessionInUseException>(() => Run<ConnectActivity>(new ConnectBinder()));
        }

        [Fact]
        public void What_VMware_refuses_is_an_ActivityException_with_its_message()
        {
            // The vm is registered but never powered on, so pausing it is refused.
            var paused = Assert.Throws<ActivityException>(() => Run<PauseActivity>(new PauseBinder { RVmPath = vm }));
            Assert.Contains("is not powered on", paused.Message);
            var unknown = Assert.Throws<ActivityException>(() => Run<PowerOnActivity>(new PowerOnBinder { RVmPath = Path.Combine(Dir, "none.vmx") }));
            Assert.Contains("does not exist", unknown.Message);
        }
    }
}
