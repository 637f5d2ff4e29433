using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace x.common.Net.Plugins
{
    public class PluginManager
    {
        private List<Plugin> _plugins;
        /// <summary>
        /// The lock is static, so queries are serialized across all manager instances.
        /// </summary>
        private static object _accessLock = new object();

        private string _dllNameTemplate;

        /// <summary>
        /// Erzeugt eine Instanz des Plugin-Managers.
        /// </summary>
        /// <param name="dllNameTemplate">Template für zu ladende Plugin-Dateien</param>
        public PluginManager(string dllNameTemplate)
        {
            _plugins = new List<Plugin>();

            _dllNameTemplate = dllNameTemplate;

            // Loading runs once, in the constructor. Files added later are not picked up.
            loadPlugins();
        }

        private void loadPlugins()
        {
            _plugins.Clear();

            // Das Verzeichnis, aus dem das Executable ausgeführt wird
            string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            // wir laden alle Plugins aus dem Verzeichnis //
            IEnumerable<string> pluginFiles = Directory.EnumerateFiles(path, _dllNameTemplate);

            // Handling xPatient & xPatientVorab
            // ohne das Hinzufügen der Extensions, damit die Platzhalter auch für 'lediglich' x.comm.Plugin.Xpatient.dll funktionieren
            bool isXPatientLoaded = (pluginFiles.FirstOrDefault(el => el.ToLower().Contains(@"x.comm.plugin.xpatient.dll")) != null);

            foreach (string pluginFile in pluginFiles)
            {
                try
                {
                    // Gleichzeitig keine Erwähnung sein von xPatient und xPatientVorab !
                    if (isXPatientLoaded && pluginFile.ToLower().Contains(@"x.comm.plugin.xpatientvorab.dll") 
                            || !isXPatientLoaded && pluginFile.ToLower().Contains(@"x.comm.plugin.xpatient.ui.dll"))
                    {
                        continue;
                    }

                    // lade die Assembly
                    Assembly pluginAssembly = Assembly.LoadFrom(pluginFile);

                    // Namespace bzw. Klassen-Name ist gleich dem Namen der Assembly
                    String assemblyName = Path.GetFileNameWithoutExtension(pluginFile);

                    // Typ des PlugIn-Einstiegspunktes aus der Assembly
                    Type pluginMain = pluginAssembly.GetType(assemblyName + ".PluginMain", false, true);

                    if (pluginMain != null)
                    {
                        // Instanz der Einstiegsklasse holen
                        MethodInfo getAccessMethod = pluginMain.GetMethod("GetPluginAccess");

                        Object rawPluginAccess = null;
                        // falls die Methode nicht vorhanden ist
                        if (getAccessMethod == null)
                        {
                            // falls die Klasse statt der Methode das Interface implementiert
                            if (pluginMain.GetInterface(typeof(IPluginAccess).FullName) != null)
                            {
                                // This path requires a public parameterless constructor. Otherwise
                                // GetConstructor returns null and the call throws, which the catch
                                // below absorbs.
                                rawPluginAccess = pluginMain.GetConstructor(Type.EmptyTypes).Invoke(new object[] { });
                            }
                        }
                        else
                        {
                            // wenn die Methode statisch ist, kann bei PluginMain invoked ohne Argument werden
                            rawPluginAccess = getAccessMethod.Invoke(null, new object[] { });
                        }

                        if (rawPluginAccess is IPluginAccess)
                        {
                            // IPluginAccess-Implementierung hinzufügen
                            _plugins.Add(new Plugin((IPluginAccess)rawPluginAccess));
                        }
                    }
                }
                catch (Exception)
                {
                    Console.WriteLine("Assembly \"{0}\" kann nicht geladen werden.", pluginFile);
                }
            }
        }

        /// <summary>
        /// Sucht für alle geladenen Plugins die Objekte, die das Interface X implementieren.
        /// Fangt alle Exceptions in den Plugins ab.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="interfaceVersion"></param>
        /// <returns></returns>
        public IEnumerable<T> GetObjectsWithInterface<T>(int interfaceVersion)
        {
            // Each call returns a fresh list, so callers may modify it without affecting the
            // manager.
            lock (_accessLock)
            {
                List<T> objects = new List<T>();

                foreach (Plugin plugin in _plugins)
                {
                    try
                    {
                        var objectsWithInterface = plugin.GetObjectsWithInterface<T>(interfaceVersion);
                        if (objectsWithInterface != null)
                        {
                            objects.AddRange(objectsWithInterface);
                        }
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine("Fehler beim Laden der Objekte mit Plugin-Interface " + typeof(T).Name + " (Version " + interfaceVersion + ") aus " + Assembly.GetAssembly(plugin.GetType()).FullName + ": " + ex.ToString());
                    }
                }

                return objects;
            }
        }
    }
}
