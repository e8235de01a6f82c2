// Stand-in for the java.lang types of Mono.Android that the app calls: the base object, runnables,
// threads and StringBuffer, backed by .NET.
using System;
using System.Text;

namespace Java.Lang
{
    /// <summary>
    /// Base of every Java-backed object; disposable as in Mono.Android.
    /// </summary>
    public class Object : IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public interface IRunnable
    {
        void Run();
    }

    public sealed class Runnable : Object, IRunnable
    {
        private readonly Action action;

        public Runnable(Action action)
        {
            this.action = action;
        }

        public void Run()
        {
            action();
        }
    }

    /// <summary>
    /// A background thread running the given runnable.
    /// </summary>
    public class Thread : Object
    {
        private readonly System.Threading.Thread thread;

        public Thread(IRunnable runnable)
        {
            thread = new System.Threading.Thread(runnable.Run) { IsBackground = true };
        }

        public void Start()
        {
            thread.Start();
        }
    }

    public sealed class StringBuffer : Object
    {
        private readonly StringBuilder builder = new StringBuilder();

        public StringBuffer Append(long value)
        {
            builder.Append(value);
            return this;
        }

        public StringBuffer Append(char value)
        {
            builder.Append(value);
            return this;
        }

        public StringBuffer DeleteCharAt(int index)
        {
            builder.Remove(index, 1);
            return this;
        }

        public int Length()
        {
            return builder.Length;
        }

        public override string ToString()
        {
            return builder.ToString();
        }
    }

    /// <summary>
    /// Named by an alias only.
    /// </summary>
    public sealed class Class : Object
    {
    }

    /// <summary>
    /// Named by an alias only.
    /// </summary>
    public sealed class Boolean : Object
    {
    }
}
