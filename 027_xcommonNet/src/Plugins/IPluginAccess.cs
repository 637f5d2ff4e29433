using System;
using System.Collections.Generic;

namespace x.common.Net.Plugins
{
    /// <summary>
    /// Zugang zu einem Plugin: welche Interfaces es in welcher Version anbietet, und die Objekte dazu.
    /// </summary>
    public interface IPluginAccess
    {
        IEnumerable<KeyValuePair<Type, int>> GetSupportedInterfaceVersions();

        IEnumerable<object> GetObjectsWithInterface(Type interfaceType);
    }
}
