// Stand-in for java.nio.channels.FileChannel of Mono.Android: the copy between two open files that
// the app calls, backed by the FileStream of the stream it came from.
using System.IO;

namespace Java.Nio.Channels
{
    public sealed class FileChannel : Java.Lang.Object
    {
        private readonly FileStream stream;

        internal FileChannel(FileStream stream)
        {
            this.stream = stream;
        }

        /// <summary>
        /// Copies up to count bytes from src's current position into this file at position.
        /// </summary>
        public long TransferFrom(FileChannel src, long position, long count)
        {
            stream.Position = position;
            byte[] buffer = new byte[81920];
            long done = 0;
            int read;
            while (done < count && (read = src.stream.Read(buffer, 0, (int)System.Math.Min(buffer.Length, count - done))) > 0)
            {
                stream.Write(buffer, 0, read);
                done += read;
            }
            return done;
        }

        public long Size()
        {
            return stream.Length;
        }

        public void Close()
        {
            stream.Dispose();
        }
    }
}
