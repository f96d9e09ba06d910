// Stand-in for VMware's VIX API (VixCOM): the option values VMwareClient passes to VMware.
namespace VixCOM
{
    public static class Constants
    {
        public const int VIX_VMPOWEROP_NORMAL = 0;
        public const int VIX_VMPOWEROP_FROM_GUEST = 0x4;
        public const int VIX_VMPOWEROP_LAUNCH_GUI = 0x200;
        public const int VIX_SNAPSHOT_INCLUDE_MEMORY = 0x2;
        public const int VIX_VMDELETE_DISK_FILES = 0x2;
        public const int VIX_LOGIN_IN_GUEST_REQUIRE_INTERACTIVE_ENVIRONMENT = 0x8;
        public const int VIX_RUNPROGRAM_RETURN_IMMEDIATELY = 0x1;
        public const int VIX_RUNPROGRAM_ACTIVATE_WINDOW = 0x2;
    }
}
