// Stand-in for UniTask (Cysharp.Threading.Tasks): UniTask<T> over a System.Threading.Tasks task, and UniTask.Run,
// which runs the work on a thread-pool thread.
using System;
using System.Threading.Tasks;

namespace Cysharp.Threading.Tasks
{
    public readonly struct UniTask<T>
    {
        internal readonly Task<T> task;
        internal UniTask(Task<T> task) { this.task = task; }
    }

    public static class UniTask
    {
        public static UniTask<T> Run<T>(Func<T> func) { return new UniTask<T>(Task.Run(func)); }
    }
}
