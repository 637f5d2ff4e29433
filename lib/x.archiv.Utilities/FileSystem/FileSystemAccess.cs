/*
 * Reads and writes whole files as byte arrays, named relative to a root folder fixed at
 * construction, through asynchronous file streams.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace x.archiv.Utilities.FileSystem
{
    /// <summary>
    /// Reads and writes whole files below one root folder.
    /// </summary>
    public class FileSystemAccess
    {
        private readonly string _root;

        /// <summary>
        /// With create false the folder is not made, so if it is missing a read gives null and a
        /// write throws DirectoryNotFoundException.
        /// </summary>
        public FileSystemAccess(string root, bool create)
        {
            _root = root;

            if (create)
            {
                Directory.CreateDirectory(root);
            }
        }

        /// <summary>
        /// Null when the file does not exist.
        /// </summary>
        public async Task<byte[]> ReadFileAsync(string fileName, CancellationToken ct = default)
        {
            var path = Path.Combine(_root, fileName);

            if (!File.Exists(path))
            {
                return null;
            }

            // FileShare.Read lets other readers open the file during the copy, and the final true
            // asks for asynchronous I/O.
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, true))
            using (var buffer = new MemoryStream())
            {
                await stream.CopyToAsync(buffer, 4096, ct);
                return buffer.ToArray();
            }
        }

        /// <summary>
        /// Replaces the file with the given content.
        /// </summary>
        public async Task WriteFileAsync(string fileName, byte[] data, CancellationToken ct = default)
        {
            // FileMode.Create truncates an existing file, and FileShare.None keeps everyone else
            // out until the write is done.
            using (var stream = new FileStream(Path.Combine(_root, fileName), FileMode.Create, FileAccess.Write,
                       FileShare.None, 4096, true))
            {
                await stream.WriteAsync(data, 0, data.Length, ct);
            }
        }
    }
}
