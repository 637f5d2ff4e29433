/*
 * Loads and saves ThumbnailSettings asynchronously, with an optional cancellation token that
 * defaults to none.
 */
using System.Threading;
using System.Threading.Tasks;
using x.archiv.Contract.Dtos.Settings;

namespace x.archiv.Contract.Interfaces.Extern
{
    public interface ILocalSettingsProvider
    {
        Task<ThumbnailSettings> LoadThumbnailSettings(CancellationToken ct = default);
        Task SaveThumbnailSettings(ThumbnailSettings settings, CancellationToken ct = default);
    }
}
