// Stand-in for Mono.Android's Java.Interop.TypeManager: the map from Java type names to managed types
// that bindings register.
using System;
using System.Collections.Generic;

namespace Java.Interop
{
    public static class TypeManager
    {
        static readonly Dictionary<string, Converter<string, Type>> packages = new Dictionary<string, Converter<string, Type>>();

        public static void RegisterPackages(string[] packages, Converter<string, Type>[] lookups)
        {
            lock (TypeManager.packages)
                for (int i = 0; i < packages.Length; i++)
                    TypeManager.packages[packages[i]] = lookups[i];
        }

        /// <summary>Each mapping is "java/type:Managed.Type, Assembly".</summary>
        public static string LookupTypeMapping(string[] mappings, string javaType)
        {
            foreach (string mapping in mappings)
                if (mapping.StartsWith(javaType + ":", StringComparison.Ordinal))
                    return mapping.Substring(javaType.Length + 1);
            return null;
        }
    }
}
