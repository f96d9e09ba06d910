/*
 * Two clone kinds, Full and Linked; Full is 0 and so the enum's default value.
 */
namespace AutoMate.Plugins.VmWare.Runtime.Libraries.Core
{
    public enum VMWareVirtualMachineCloneType
    {
        Full,
        Linked
    }
}
