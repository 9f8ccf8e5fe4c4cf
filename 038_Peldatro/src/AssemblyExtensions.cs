using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace Peldatro
{
    public static class AssemblyExtensions
    {
        public static bool IsDebugAssembly(this Assembly assembly)
        {
            return assembly.GetCustomAttributes(false).OfType<DebuggableAttribute>().Any(da => da.IsJITTrackingEnabled);
        }
        public static bool IsDebugAssemblyInStack()
        {
            var stack_height = 1;
            MethodBase m = null;
            do
            {
                m = new StackFrame(stack_height).GetMethod();
                if (m != null)
                {
                    // the method this method was called from
                    var t = m.DeclaringType;
                    // RuntimeMethodHandle.InvokeMethod method is skipped, the next method in the stack is tried
                    if (t != typeof(RuntimeMethodHandle))
                    {
                        var cassembly = t.Assembly;
                        if (!cassembly.GlobalAssemblyCache && !cassembly.IsDynamic)
                        {
                            if (cassembly.IsDebugAssembly())
                                return true;
                        }
                    }
                }
                stack_height++;
            } while (m != null);

            return false;
        }
    }
}
