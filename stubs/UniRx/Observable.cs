// Stand-in for UniRx: Unit, Observable.Start (work on a thread-pool thread), Subscribe with actions,
// ObserveOnMainThread and UniTask<T>.ToObservable. Observable.Start's result reaches its subscriber on the
// thread pool, as UniRx's default scheduler gives it; ToObservable's and ObserveOnMainThread's on the main
// thread, through MainThreadDispatcher.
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
        public static IObservable<T> Start<T>(Func<T> function) { return new TaskObservable<T>(Task.Run(function), false); }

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

        public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source) { return new MainThreadObservable<T>(source); }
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

    /// <summary>Hands a task's one result (or error) to each subscriber on the main thread (or where the task
    /// ended), unless it was disposed.</summary>
    sealed class TaskObservable<T> : IObservable<T>
    {
        readonly Task<T> task;
        readonly bool onMainThread;
        public TaskObservable(Task<T> task, bool onMainThread = true) { this.task = task; this.onMainThread = onMainThread; }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            var subscription = new Subscription();
            MainThreadDispatcher.Ensure();
            task.ContinueWith(t =>
            {
                Action deliver = () =>
                {
                    if (subscription.disposed) return;
                    if (t.IsFaulted) observer.OnError(t.Exception.InnerException);
                    else { observer.OnNext(t.Result); observer.OnCompleted(); }
                };
                if (onMainThread) MainThreadDispatcher.Post(deliver);
                else deliver();
            });
            return subscription;
        }
    }

    /// <summary>Hands its source's notifications to each subscriber on the main thread, unless it was disposed.</summary>
    sealed class MainThreadObservable<T> : IObservable<T>
    {
        readonly IObservable<T> source;
        public MainThreadObservable(IObservable<T> source) { this.source = source; }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            var subscription = new Subscription();
            MainThreadDispatcher.Ensure();
            Action<Action> post = a => MainThreadDispatcher.Post(() => { if (!subscription.disposed) a(); });
            source.Subscribe(new ActionObserver<T>(v => post(() => observer.OnNext(v)), e => post(() => observer.OnError(e))));
            return subscription;
        }
    }

    sealed class Subscription : IDisposable
    {
        internal volatile bool disposed;
        public void Dispose() { disposed = true; }
    }
}
