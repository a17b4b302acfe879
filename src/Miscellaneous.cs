using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace RegName.Utilities
{
    /// <summary>
    /// Helpers shared by the utilities.
    /// </summary>
    public static class Miscellaneous
    {
        /// <summary>
        /// Opens the file <paramref name="file"/> with exactly the given mode, access and share, for asynchronous I/O.
        /// </summary>
        public static Task<FileStream> GetFileStream(string file, FileMode mode, FileAccess access, FileShare share, CancellationToken cancellationToken)
        {
            // A canceled call ends here, before the file is opened, created or truncated.
            cancellationToken.ThrowIfCancellationRequested();
            return Task.FromResult(new FileStream(file, mode, access, share, 4096, FileOptions.Asynchronous));
        }
    }
}
