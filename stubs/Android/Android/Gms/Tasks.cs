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
    }
}

namespace Android.Gms.Extensions
{
    public static class TasksExtensions
    {
        public static TaskAwaiter<Java.Lang.Object> GetAwaiter(this Android.Gms.Tasks.Task task) => task.Work.GetAwaiter();
    }
}
