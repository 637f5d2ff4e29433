using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace x.AssemblyResolver
{
    /// <summary>
    /// Lets a registered assembly load in whatever version is present. A library hosted in another
    /// program (COM) has no binding redirects of its own, so a request for another version of e.g.
    /// Newtonsoft.Json would fail without this.
    /// </summary>
    public sealed class AssemblyResolver
    {
        public static AssemblyResolver Instance { get; } = new AssemblyResolver();

        private readonly HashSet<string> _names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        private AssemblyResolver()
        {
            AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
        }

        /// <summary>
        /// assemblyName is the simple name, e.g. "Newtonsoft.Json".
        /// </summary>
        public void Register(string assemblyName)
        {
            lock (_names)
            {
                _names.Add(assemblyName);
            }
        }

        private Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            var name = new AssemblyName(args.Name).Name;

            lock (_names)
            {
                if (!_names.Contains(name))
                {
                    return null;
                }
            }

            var loaded = AppDomain.CurrentDomain.GetAssemblies()
                .FirstOrDefault(a => string.Equals(a.GetName().Name, name, StringComparison.OrdinalIgnoreCase));
            if (loaded != null)
            {
                return loaded;
            }

            // Beside this library first (the host's folder may be elsewhere), then the program's folder.
            var folders = new[]
            {
                Path.GetDirectoryName(typeof(AssemblyResolver).Assembly.Location),
                AppDomain.CurrentDomain.BaseDirectory
            };
            var path = folders.Where(f => !string.IsNullOrEmpty(f))
                .Select(f => Path.Combine(f, name + ".dll"))
                .FirstOrDefault(File.Exists);

            return path != null ? Assembly.LoadFrom(path) : null;
        }
    }
}
