/*
 * Wraps one plugin's IPluginAccess and hands out its objects only when the caller asks for an
 * interface version that the plugin declares. The type-to-version map is copied once in the
 * constructor and checked on every request.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace x.common.Net.Plugins
{
    public class Plugin
    {
        private IPluginAccess _pluginAccess;
        private Dictionary<Type, int> _supportedInterfaceVersions;

        public Plugin(IPluginAccess pluginAccess)
        {
            _pluginAccess = pluginAccess;
            _supportedInterfaceVersions = new Dictionary<Type, int>();

            var supportedInterfaceVersions = pluginAccess.GetSupportedInterfaceVersions();
            foreach (var interfaceVersion in supportedInterfaceVersions)
            {
                // Add throws ArgumentException if the same interface type appears twice.
                _supportedInterfaceVersions.Add(interfaceVersion.Key, interfaceVersion.Value);
            }
        }

        /// <summary>
        /// Returns null when T is not registered or its version differs. For example, with IFoo
        /// registered at version 2, asking for version 3 gives null and asking for version 2 gives
        /// an array. Each object is cast to T, so any object that is not a T throws
        /// InvalidCastException.
        /// </summary>
        public IEnumerable<T> GetObjectsWithInterface<T>(int interfaceVersion)
        {
            Type requestedInterfaceType = typeof(T);
            // Ist dieser Interface-Typ in der Liste vorhanden?
            if (_supportedInterfaceVersions.TryGetValue(requestedInterfaceType, out int supportedInterfaceVersion))
            {
                // ist die angegebene Version gleich der unterstützten Version?
                if (supportedInterfaceVersion == interfaceVersion)
                {
                    var objectsWithInterface = _pluginAccess.GetObjectsWithInterface(requestedInterfaceType);
                    var castedObjects = new T[objectsWithInterface.Count()];

                    int i = 0;
                    foreach (var iface in objectsWithInterface)
                    {
                        castedObjects[i++] = (T)iface;
                    }
                    return castedObjects;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        public T GetObjectWithInterface<T>(int interfaceVersion) where T : class
        {
            // A null result from an unsupported type or version and an empty result both come back
            // as null here.
            var objectsWithInterface = GetObjectsWithInterface<T>(interfaceVersion);

            if (objectsWithInterface == null)
            {
                return null;
            }
            return objectsWithInterface.FirstOrDefault();
        }
    }
}
