// Stand-in for the java.io types of Mono.Android that the app calls, backed by System.IO with the
// Java behaviour the callers rely on: Read returns -1 at the end, a child path is appended to its
// parent even when it starts with a separator, doubled separators collapse, Delete answers false
// (never throws) for a folder that is not empty, and ListFiles answers null for a non-folder.
using System.IO;
using System.Linq;
using Java.Nio.Channels;

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public static readonly string Separator = "/";

        private readonly string path;

        public File(string pathname)
        {
            path = Normalize(pathname);
        }

        public File(string parent, string child)
        {
            path = Normalize(parent == null ? child : parent + Separator + child);
        }

        public File(File parent, string child) : this(parent?.path, child)
        {
        }

        public string Name
        {
            get
            {
                return path.Substring(path.LastIndexOf('/') + 1);
            }
        }

        public string AbsolutePath
        {
            get
            {
                return path.StartsWith(Separator) ? path : Normalize(Directory.GetCurrentDirectory() + Separator + path);
            }
        }

        public string CanonicalPath
        {
            get
            {
                // Path.GetFullPath only resolves "." and ".." and leaves symbolic links in place,
                // unlike Java's getCanonicalPath, which resolves them.
                return Normalize(Path.GetFullPath(AbsolutePath));
            }
        }

        public File ParentFile
        {
            get
            {
                int cut = path.LastIndexOf('/');
                // For the root "/" this gives a File for "/" again, unlike Java, whose
                // getParentFile answers null at the root.
                return cut < 0 ? null : new File(cut == 0 ? Separator : path.Substring(0, cut));
            }
        }

        public bool IsDirectory
        {
            get
            {
                return Directory.Exists(path);
            }
        }

        public bool Exists()
        {
            return System.IO.File.Exists(path) || Directory.Exists(path);
        }

        public bool Mkdirs()
        {
            if (Exists())
            {
                return false;
            }
            // A folder that cannot be made throws here, unlike Java's mkdirs, which answers false.
            Directory.CreateDirectory(path);
            return true;
        }

        public bool CreateNewFile()
        {
            if (Exists())
            {
                return false;
            }
            new FileStream(path, FileMode.CreateNew).Dispose();
            return true;
        }

        public bool Delete()
        {
            // Only IOException is caught, so a delete refused for lack of permission
            // (UnauthorizedAccessException) throws, unlike Java's delete, which answers false.
            try
            {
                if (System.IO.File.Exists(path))
                {
                    System.IO.File.Delete(path);
                    return true;
                }
                if (Directory.Exists(path) && !Directory.EnumerateFileSystemEntries(path).Any())
                {
                    Directory.Delete(path);
                    return true;
                }
            }
            catch (IOException)
            {
            }
            return false;
        }

        public File[] ListFiles()
        {
            if (!Directory.Exists(path))
            {
                return null;
            }
            return Directory.GetFileSystemEntries(path).Select(entry => new File(entry)).ToArray();
        }

        public long Length()
        {
            return System.IO.File.Exists(path) ? new FileInfo(path).Length : 0;
        }

        public override string ToString()
        {
            return path;
        }

        private static string Normalize(string pathname)
        {
            while (pathname.Contains("//"))
            {
                pathname = pathname.Replace("//", "/");
            }
            return pathname.Length > 1 ? pathname.TrimEnd('/') : pathname;
        }
    }

    /// <summary>
    /// A byte source; Read answers -1 at the end as in Java.
    /// </summary>
    public abstract class InputStream : Java.Lang.Object
    {
        private readonly Stream stream;

        protected InputStream(Stream stream)
        {
            this.stream = stream;
        }

        internal Stream BaseStream
        {
            get
            {
                return stream;
            }
        }

        public int Read(byte[] buffer)
        {
            int read = stream.Read(buffer, 0, buffer.Length);
            return read == 0 && buffer.Length > 0 ? -1 : read;
        }

        public void Close()
        {
            stream.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
            }
        }
    }

    public class FileInputStream : InputStream
    {
        public FileInputStream(string name) : base(new FileStream(name, FileMode.Open, FileAccess.Read))
        {
        }

        public FileInputStream(File file) : this(file.AbsolutePath)
        {
        }

        public FileChannel Channel
        {
            get
            {
                return new FileChannel((FileStream)BaseStream);
            }
        }
    }

    public class BufferedInputStream : InputStream
    {
        public BufferedInputStream(Stream stream) : base(stream)
        {
        }
    }

    public abstract class OutputStream : Java.Lang.Object
    {
        private readonly Stream stream;

        protected OutputStream(Stream stream)
        {
            this.stream = stream;
        }

        internal Stream BaseStream
        {
            get
            {
                return stream;
            }
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            stream.Write(buffer, offset, count);
        }

        public void Close()
        {
            stream.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
            }
        }
    }

    public class FileOutputStream : OutputStream
    {
        public FileOutputStream(File file) : base(new FileStream(file.AbsolutePath, FileMode.Create, FileAccess.Write))
        {
        }

        public FileChannel Channel
        {
            get
            {
                return new FileChannel((FileStream)BaseStream);
            }
        }
    }
}
