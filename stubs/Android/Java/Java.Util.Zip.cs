// Stand-in for java.util.zip of Mono.Android, backed by System.IO.Compression. As in Java, a ZipFile
// hands out the data of an entry listed by a separate ZipInputStream (entries match by name), the
// entry streams read forward only, and an entry is a directory when its name ends with "/".
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Java.Util.Zip
{
    public class ZipEntry : Java.Lang.Object
    {
        public ZipEntry(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public bool IsDirectory
        {
            get
            {
                return Name.EndsWith("/");
            }
        }
    }

    public class ZipFile : Java.Lang.Object
    {
        private readonly ZipArchive archive;

        public ZipFile(string name)
        {
            archive = System.IO.Compression.ZipFile.OpenRead(name);
        }

        public ZipFile(Java.IO.File file) : this(file.AbsolutePath)
        {
        }

        public Stream GetInputStream(ZipEntry entry)
        {
            return archive.Entries.FirstOrDefault(e => e.FullName == entry.Name)?.Open();
        }

        public void Close()
        {
            archive.Dispose();
        }
    }

    /// <summary>
    /// Lists the entries of a zip read from a stream, in their order in the file.
    /// </summary>
    public class ZipInputStream : Java.Lang.Object
    {
        private readonly Stream stream;
        private readonly ZipArchive archive;
        private int next;

        public ZipInputStream(Stream stream)
        {
            this.stream = stream;
            archive = new ZipArchive(stream, ZipArchiveMode.Read, true);
        }

        public ZipEntry NextEntry
        {
            get
            {
                return next < archive.Entries.Count ? new ZipEntry(archive.Entries[next++].FullName) : null;
            }
        }

        public void Close()
        {
            archive.Dispose();
            stream.Dispose();
        }
    }
}
