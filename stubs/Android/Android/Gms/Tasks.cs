// Stand-in for Google Play services' Android.Gms.Tasks and the binding's Android.Gms.Extensions (await a Task, AsAsync<T>).
using System.Runtime.CompilerServices;
using Android.Runtime;

namespace Android.Gms.Tasks
{
    /// <summary>A Play services Task: the result of background work, a Java object (or a Java exception).</summary>
    public class Task : Java.Lang.Object
    {
        /// <summary>The work this task completes with (a stand-in's way to make one; the real SDK's come from its own calls).</summary>
        public Task(System.Threading.Tasks.Task<Java.Lang.Object> work) { Work = work; }

        internal System.Threading.Tasks.Task<Java.Lang.Object> Work { get; }
        public bool IsComplete => Work.IsCompleted;
        public bool IsSuccessful => Work.Status == System.Threading.Tasks.TaskStatus.RanToCompletion;
        public bool IsCanceled => Work.IsCanceled;
        public Java.Lang.Object Result => Work.GetAwaiter().GetResult();
        public Java.Lang.Exception Exception => Work.IsFaulted ? Wrap(Work.Exception.InnerException) : null;

        static Java.Lang.Exception Wrap(System.Exception e) => e as Java.Lang.Exception ?? new Java.Lang.Exception(e.Message, e);
    }
}

namespace Android.Gms.Extensions
{
    public static class TasksExtensions
    {
        public static TaskAwaiter<Java.Lang.Object> GetAwaiter(this Android.Gms.Tasks.Task task) => task.Work.GetAwaiter();

        public static async System.Threading.Tasks.Task<TResult> AsAsync<TResult>(this Android.Gms.Tasks.Task task) where TResult : IJavaObject
            => (TResult)(object)await task.Work;

        public static System.Threading.Tasks.Task<Java.Lang.Object> AsAsync(this Android.Gms.Tasks.Task task) => task.Work;
    }
}
