/*
 * Checks whether an assembly carries a DebuggableAttribute with JIT tracking enabled. It also
 * walks the call stack and applies the same per-assembly check to the declaring assembly of each
 * frame's method.
 */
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
            // Only attributes declared directly on the assembly are read, because inherit is
            // false.
            return assembly.GetCustomAttributes(false).OfType<DebuggableAttribute>().Any(da => da.IsJITTrackingEnabled);
        }
        public static bool IsDebugAssemblyInStack()
        {
            // Starts at frame 1 to skip this method's own frame and begin with its caller. The
            // loop climbs until StackFrame.GetMethod returns null past the top of the stack.
            var stack_height = 1;
            MethodBase method = null;
            do
            {
                method = new StackFrame(stack_height).GetMethod();
                if (method != null)
                {
                    // the method this method was called from
                    var declaringType = method.DeclaringType;
                    // RuntimeMethodHandle.InvokeMethod method is skipped, the next method in the stack is tried
                    if (declaringType != typeof(RuntimeMethodHandle))
                    {
                        var callerAssembly = declaringType.Assembly;
                        // Assemblies from the global assembly cache and dynamic assemblies are
                        // passed over, so only other assemblies can make the result true.
                        if (!callerAssembly.GlobalAssemblyCache && !callerAssembly.IsDynamic)
                        {
                            if (callerAssembly.IsDebugAssembly())
                                return true;
                        }
                    }
                }
                stack_height++;
            } while (method != null);

            // Reached when no frame's assembly qualified; the first qualifying frame returns true
            // at once.
            return false;
        }
    }
}
