/*
 * Read-only lookup of string settings by key; DictConfig returns null for missing keys.
 */
namespace ServiceProvider.Common;

public interface IConfiguration
{
    string? this[string key] { get; }
}
