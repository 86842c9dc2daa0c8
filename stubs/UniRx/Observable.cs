// Stand-in for UniRx: Unit, Observable.Start (work on a thread-pool thread), Subscribe with actions, and
// UniTask<T>.ToObservable. A result reaches its subscriber on the main thread, through MainThreadDispatcher.
using System;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace UniRx
{
    public struct Unit
    {
        public static readonly Unit Default = new Unit();
    }

    public static class Observable
    {
        public static IObservable<T> Start<T>(Func<T> function) { return new TaskObservable<T>(Task.Run(function)); }

        public static IObservable<Unit> Start(Action action) { return Start(() => { action(); return Unit.Default; }); }
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return source.Subscribe(new ActionObserver<T>(onNext, Debug.LogException));
        }

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError)
        {
            return source.Subscribe(new ActionObserver<T>(onNext, onError));
        }

        public static IObservable<T> ToObservable<T>(this UniTask<T> task) { return new TaskObservable<T>(task.task); }
    }

    sealed class ActionObserver<T> : IObserver<T>
    {
        readonly Action<T> onNext;
        readonly Action<Exception> onError;
        public ActionObserver(Action<T> onNext, Action<Exception> onError) { this.onNext = onNext; this.onError = onError; }
        public void OnNext(T value) { onNext(value); }
        public void OnError(Exception error) { onError(error); }
        public void OnCompleted() { }
    }

    /// <summary>Hands a task's one result (or error) to each subscriber on the main thread, unless it was disposed.</summary>
    sealed class TaskObservable<T> : IObservable<T>
    {
        readonly Task<T> task;
        public TaskObservable(Task<T> task) { this.task = task; }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            var subscription = new Subscription();
            MainThreadDispatcher.Ensure();
            task.ContinueWith(t => MainThreadDispatcher.Post(() =>
            {
                if (subscription.disposed) return;
                if (t.IsFaulted) observer.OnError(t.Exception.InnerException);
                else { observer.OnNext(t.Result); observer.OnCompleted(); }
            }));
            return subscription;
        }
    }

    sealed class Subscription : IDisposable
    {
        internal volatile bool disposed;
        public void Dispose() { disposed = true; }
    }
}
