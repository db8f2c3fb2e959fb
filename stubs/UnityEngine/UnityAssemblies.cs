// Stand-in for Unity's assemblies: code that looks a type up in UnityEngine or one of its modules by
// assembly-qualified name (MoonSharp's script loader does) finds it in the stand-in.
using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
    internal static class UnityAssemblies {
        [ModuleInitializer]
        internal static void Register() {
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
                new AssemblyName(args.Name).Name.StartsWith("UnityEngine", StringComparison.Ordinal) ? typeof(Object).Assembly : null;
        }
    }
}
