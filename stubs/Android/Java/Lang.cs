// Stand-in for Java.Lang (Mono.Android): the base of every bound Java object and Java's exceptions.
using System.Threading;

namespace Java.Lang
{
    /// <summary>A bound Java object: Handle is non-zero until it is disposed.</summary>
    public class Object : Android.Runtime.IJavaObject
    {
        static long lastHandle;
        public System.IntPtr Handle { get; private set; } = new System.IntPtr(Interlocked.Increment(ref lastHandle));

        public void Dispose()
        {
            Dispose(true);
            Handle = System.IntPtr.Zero;
        }

        protected virtual void Dispose(bool disposing) { }
    }

    public class Throwable : System.Exception, Android.Runtime.IJavaObject
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
        public Throwable(string message, System.Exception inner) : base(message, inner) { }
        /// <summary>
        /// Always 1, and Dispose is empty, so disposing never sets it to zero here, unlike
        /// Mono.Android, which releases the handle.
        /// </summary>
        public System.IntPtr Handle => new System.IntPtr(1);
        public void Dispose() { }
    }

    public class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
        public Exception(string message, System.Exception inner) : base(message, inner) { }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
    }
}
