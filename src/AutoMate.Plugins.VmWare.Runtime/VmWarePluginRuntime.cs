/*
 * Exposes an AmRuntime subclass with no members of its own to COM under a fixed GUID, linked to
 * VmWarePlugin.
 */
using AutoMate.Plugins.Runtime;
using System;
using System.Runtime.InteropServices;

namespace AutoMate.Plugins.VmWare.Runtime
{
    [Guid("80CD0406-E6FD-4A4F-AB17-304CA40E165D")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [PluginAttribute(DefinedBy = typeof(VmWarePlugin))]
    public class VmWarePluginRuntime : AmRuntime
    {
    }
}
