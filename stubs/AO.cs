// Stand-in for the controller's active object library (Ixvera.IFace.AO): one worker thread per
// active object runs scheduled actions one at a time, and Inner<T> holds state that its actions
// use.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Ixvera.IFace.AO
{
    /// <summary>
    /// A queue of actions run in order on one worker thread.
    /// </summary>
    public interface IActiveObject
    {
        /// <summary>
        /// True when called on the active object's own thread, that is from a scheduled action.
        /// </summary>
        bool IsScheduled { get; }

        /// <summary>
        /// Queues the action and returns at once.
        /// </summary>
        void Schedule(Action action);

        /// <summary>
        /// Makes a holder for a value that the active object's actions use.
        /// </summary>
        Inner<T> CreateInner<T>(T initialValue);
    }

    public static class ActiveObjectFactory
    {
        /// <summary>
        /// Starts a new active object with its own background worker thread.
        /// </summary>
        public static IActiveObject CreateActiveObject()
        {
            return new ThreadedActiveObject();
        }
    }

    /// <summary>
    /// State kept for one active object.
    /// </summary>
    public class Inner<T>
    {
        internal Inner(T initialValue)
        {
            Value = initialValue;
        }

        public T Value { get; set; }
    }

    /// <summary>
    /// The active object made by ActiveObjectFactory. An exception thrown by an action is written
    /// to Console.Error and the worker goes on with the next action.
    /// </summary>
    public class ThreadedActiveObject : IActiveObject
    {
        private static int _count;

        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private readonly Thread _worker;

        internal ThreadedActiveObject()
        {
            _worker = new Thread(Run)
            {
                IsBackground = true,
                Name = "ActiveObject-" + Interlocked.Increment(ref _count)
            };
            _worker.Start();
        }

        public bool IsScheduled => Thread.CurrentThread == _worker;

        public void Schedule(Action action)
        {
            _queue.Add(action);
        }

        public Inner<T> CreateInner<T>(T initialValue)
        {
            return new Inner<T>(initialValue);
        }

        private void Run()
        {
            foreach (Action action in _queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine($"[{_worker.Name}] scheduled action failed: {e}");
                }
            }
        }
    }
}
