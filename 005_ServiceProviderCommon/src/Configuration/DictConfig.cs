/*
 * Builds a read-only configuration from environment variables whose names start with "SeP_" (in
 * any letter case), with the prefix removed. The loader makes keys case-insensitive, and the
 * indexer returns null for any key not present.
 */
using System.Collections;
using System.Collections.Generic;

namespace ServiceProvider.Common.Configuration;

internal sealed class DictConfig : IConfiguration
{
    private readonly Dictionary<string, string> _dictionary;

    public DictConfig(Dictionary<string, string> dictionary)
    {
        _dictionary = dictionary;
    }

    public string? this[string key]
    {
        get
        {
            // On a miss TryGetValue leaves value null, so a missing key yields null instead of
            // throwing KeyNotFoundException.
            _dictionary.TryGetValue(key, out string? value);
            return value;
        }
    }

    public static DictConfig LoadFromEnvironmentVariables(IDictionary environmentVariables)
    {
        // OrdinalIgnoreCase lets config["port"] find a variable named SeP_PORT.
        var settings = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);

        foreach (object obj in environmentVariables)
        {
            if (obj is DictionaryEntry pair)
            {
                if (pair.Key is string key)
                {
                    if (pair.Value is string value)
                    {
                        if (key.StartsWith("SeP_", System.StringComparison.OrdinalIgnoreCase))
                        {
                            // Substring(4) removes exactly the four prefix characters, so
                            // "SeP_Port" becomes "Port". Add throws if two variables differ only
                            // in case, such as SeP_Port and SEP_PORT, because both map to the key
                            // "Port".
                            settings.Add(key.Substring(4), value);
                        }
                    }
                }
            }
        }
        return new DictConfig(settings);
    }

    public static DictConfig LoadFromEnvironmentVariables() => LoadFromEnvironmentVariables(System.Environment.GetEnvironmentVariables());
}
