// Stand-in for Java.Lang.Object/String/Throwable/Thread: managed peers of Java objects, without a JVM.
using System.Threading;

namespace Java.Lang
{
    public interface ICharSequence
    {
    }

    public class Object : System.IDisposable
    {
        static long nextHandle;

        // Each peer gets its own handle, as a JNI global reference would be.
        public System.IntPtr Handle { get; } = new System.IntPtr(Interlocked.Increment(ref nextHandle));

        // Disposing a peer releases only the managed side, so the object stays usable.
        public void Dispose() => Dispose(true);

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public sealed class String : Object, ICharSequence
    {
        readonly string value;

        public String(string value) => this.value = value;

        public override string ToString() => value;
    }

    public class Throwable : System.Exception
    {
        public Throwable()
        {
        }

        public Throwable(string message) : base(message)
        {
        }
    }

    public class Exception : Throwable
    {
        public Exception()
        {
        }

        public Exception(string message) : base(message)
        {
        }
    }

    public class IllegalStateException : Exception
    {
        public IllegalStateException(string message) : base(message)
        {
        }
    }

    public class Thread : Object
    {
        public interface IUncaughtExceptionHandler
        {
            void UncaughtException(Thread t, Throwable e);
        }
    }
}
