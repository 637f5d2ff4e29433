/*
 * Stores thumbnail settings as UTF-8 JSON in one file under a "welsarix" folder in the user's
 * local application data. The file name is fixed in the constructor, and loading and saving go
 * through one FileSystemAccess rooted at that folder, using the same encoding in both directions.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using x.archiv.Contract.Dtos.Settings;
using x.archiv.Contract.Interfaces.Extern;
using x.archiv.Utilities.FileSystem;
using x.archiv.Utilities.Helper;
using x.archiv.Utilities.Serialization;

namespace x.archiv.Body
{
    public class LocalSettingsProvider : ILocalSettingsProvider
    {
        private readonly FileSystemAccess _fileSystemAccess;
        private readonly string _thumbnailSettingsFileName;
        private readonly Encoding _encoding = Encoding.UTF8;

        public LocalSettingsProvider()
        {
            string GetFileName()
            {
                const string settingsFilename = "thumbnailSettings.xar";

                // Inside a WTS session the name gets the current machine name and an underscore in
                // front, e.g. "CLIENT7_thumbnailSettings.xar"; otherwise it is the plain file
                // name.
                return MachineNameHelper.IsCurrentProcessRunningInWtsSession
                    ? MachineNameHelper.GetCurrentMachineName() + "_" + settingsFilename
                    : settingsFilename;
            }

            // SpecialFolderOption.Create makes the local application data folder exist before the
            // path is returned.
            var localAppDataDir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData,
                Environment.SpecialFolderOption.Create);

            _fileSystemAccess = new FileSystemAccess(Path.Combine(localAppDataDir, "welsarix"), true);
            _thumbnailSettingsFileName = GetFileName();
        }

        public async Task<ThumbnailSettings> LoadThumbnailSettings(CancellationToken ct = default(CancellationToken))
        {
            var data = await _fileSystemAccess.ReadFileAsync(_thumbnailSettingsFileName, ct);

            // A null or empty read yields a fresh default ThumbnailSettings instead of being
            // passed to the deserializer.
            return data != null && data.Length > 0
                ? await JsonSerializer.DeserializeAsync<ThumbnailSettings>(_encoding.GetString(data), ct)
                : new ThumbnailSettings();
        }

        public async Task SaveThumbnailSettings(ThumbnailSettings settings, CancellationToken ct = default)
        {
            // Serialized with the same JsonSerializer and turned into bytes with the UTF-8
            // encoding that loading decodes with, so a saved file loads back unchanged.
            var content = JsonSerializer.Serialize(settings);
            var data = _encoding.GetBytes(content);

            await _fileSystemAccess.WriteFileAsync(_thumbnailSettingsFileName, data, ct);
        }
    }
}
