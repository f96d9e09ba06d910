using AutoMate.Plugins.VmWare.Activities.VMOps;
using AutoMate.Plugins.VmWare.Binders;
using Xunit;

namespace AutoMate.Plugins.VmWare.Tests
{
    public class VmStepTests : StepTest
    {
        [Fact]
        public void PowerOn_then_ListRunning_holds_the_vm_with_its_cpus_and_memory()
        {
            string vmx = Vmx();
            Run<ConnectActivity>(new ConnectBinder());
            Run<PowerOnActivity>(new PowerOnBinder { RVmPath = vmx });
            Run<ListRunningActivity>(new ListRunningBinder { RResultDataset = "ds" });
            int row = System.Array.IndexOf(Rows("ds", "PathName"), vmx);
            Assert.Equal("2", Rows("ds", "CPUCount")[row]);
            Assert.Equal("1024", Rows("ds", "MemorySize")[row]);
        }
    }
}
