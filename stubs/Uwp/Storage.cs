// Stand-in for the Windows Runtime storage APIs that CaltaZo's UWP flavour calls (Windows.Storage
// and the System.IO extension OpenStreamForWriteAsync), handed on to .NET's file system:
// ApplicationData.Current.LocalFolder is a real folder on disk, under the user's local application
// data, named for the running program.
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Windows.Storage;

namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}

namespace Windows.Storage
{
    public enum CreationCollisionOption
    {
        OpenIfExists = 3
    }

    public sealed class ApplicationData
    {
        private static readonly ApplicationData s_current = new ApplicationData();

        private ApplicationData()
        {
            string app = Assembly.GetEntryAssembly() == null ? "app" : Assembly.GetEntryAssembly().GetName().Name;
            string path = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData, System.Environment.SpecialFolderOption.Create), "Packages", app, "LocalState");
            Directory.CreateDirectory(path);
            LocalFolder = new StorageFolder(path);
        }

        public static ApplicationData Current { get { return s_current; } }

        public StorageFolder LocalFolder { get; private set; }
    }

    public sealed class StorageFolder
    {
        internal StorageFolder(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }

        /// <summary>
        /// desiredName is a file name in this folder; OpenIfExists keeps an existing file as it is.
        /// </summary>
        public Task<StorageFile> CreateFileAsync(string desiredName, CreationCollisionOption options)
        {
            string path = System.IO.Path.Combine(Path, desiredName);
            if (System.IO.Path.GetDirectoryName(path) != Path)
                throw new System.ArgumentException("The name must be a file name in this folder: " + desiredName);

            using (new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite))
            {
            }
            return Task.FromResult(new StorageFile(path));
        }
    }

    public sealed class StorageFile
    {
        internal StorageFile(string path)
        {
            FilePath = path;
        }

        internal string FilePath { get; private set; }
    }
}

namespace System.IO
{
    public static class WindowsRuntimeStorageExtensions
    {
        /// <summary>
        /// A write stream at the start of the file; others may read it meanwhile.
        /// </summary>
        public static Task<Stream> OpenStreamForWriteAsync(this StorageFile file)
        {
            return Task.FromResult<Stream>(new FileStream(file.FilePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite));
        }
    }
}
