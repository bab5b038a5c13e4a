/*
 * Gives the tests one shared STA thread with a running message loop, reflection helpers for
 * private members, and a counter fed with fixed samples. UiThread.Run sends a delegate to that
 * thread, blocks until it finishes, and rethrows any exception on the calling thread. WaitFor
 * repeats such calls until a condition holds. Private finds a field or property first and a method
 * otherwise, using null as the instance when it is given a Type. GivenCounter fills its queue
 * before taking samples through the base class, because nextValue reads from that queue.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;

namespace WeakPasswords.Tests
{
    /// <summary>
    /// One STA thread with a message loop, where the tests create and drive the forms, as the
    /// program does on its UI thread.
    /// </summary>
    static class UiThread
    {
        /// <summary>
        /// The static initializer starts the thread the first time UiThread is used, so every test
        /// in the run shares this one thread and context.
        /// </summary>
        private static readonly SynchronizationContext context = start();

        private static SynchronizationContext start()
        {
            SynchronizationContext uiContext = null;
            // start must not return until the worker has installed its context; otherwise
            // uiContext could still be null.
            ManualResetEventSlim ready = new ManualResetEventSlim();
            Thread thread = new Thread(() =>
            {
                uiContext = new WindowsFormsSynchronizationContext();
                SynchronizationContext.SetSynchronizationContext(uiContext);
                ready.Set();
                // With no main form, Application.Run keeps pumping messages for as long as the
                // thread lives, which is what lets Send be served at any later time.
                Application.Run();
            });
            // As a background thread, the endless loop does not keep the test process alive.
            thread.IsBackground = true;
            // WinForms controls need a single-threaded apartment, and the apartment must be set
            // before Start.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.Wait();
            return uiContext;
        }

        public static T Run<T>(Func<T> func)
        {
            T result = default(T);
            Exception error = null;
            // Send waits until the delegate has run on the UI thread. The exception is caught
            // there and stored so it can be rethrown on the caller's thread.
            context.Send(_ =>
            {
                try
                {
                    result = func();
                }
                catch (Exception e)
                {
                    error = e;
                }
            }, null);
            if (error != null)
            {
                // Capture then Throw rethrows the original exception with its original stack
                // trace, instead of wrapping it.
                ExceptionDispatchInfo.Capture(error).Throw();
            }
            return result;
        }

        public static void Run(Action action)
        {
            // Adapts an action to the generic overload; the null result is discarded.
            Run<object>(() => { action(); return null; });
        }

        /// <summary>
        /// Waits, polling on the UI thread, until the condition holds.
        /// </summary>
        public static void WaitFor(Func<bool> condition, int seconds = 30)
        {
            // The condition is evaluated on the UI thread, but the 100 ms sleep happens on the
            // test thread, so the message loop keeps running between checks; with the default of
            // 30 seconds that is roughly 300 checks.
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!Run(condition))
            {
                if (DateTime.Now > end)
                {
                    throw new TimeoutException("The condition did not hold in time");
                }
                Thread.Sleep(100);
            }
        }
    }

    /// <summary>
    /// Reads, writes and calls the private members that the window's handlers use.
    /// </summary>
    static class Private
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        public static T Get<T>(object target, string name)
        {
            // A Type passed as target selects a static member, read with a null instance.
            Type type = target as Type ?? target.GetType();
            object instance = target is Type ? null : target;
            FieldInfo field = type.GetField(name, Flags);
            // Fields are tried before properties. If neither exists, GetProperty returns null and
            // the call fails with a NullReferenceException.
            return (T)(field != null ? field.GetValue(instance) : type.GetProperty(name, Flags).GetValue(instance));
        }

        public static void Set(object target, string name, object value)
        {
            // Unlike Get and Call, Set only handles instances, not a Type.
            FieldInfo field = target.GetType().GetField(name, Flags);
            if (field != null)
            {
                field.SetValue(target, value);
            }
            else
            {
                target.GetType().GetProperty(name, Flags).SetValue(target, value);
            }
        }

        public static object Call(object target, string name, params object[] args)
        {
            Type type = target as Type ?? target.GetType();
            try
            {
                // The method is looked up by name alone, so the name must not be overloaded.
                return type.GetMethod(name, Flags).Invoke(target is Type ? null : target, args);
            }
            catch (TargetInvocationException e)
            {
                // Reflection wraps the method's own exception; this rethrows the inner one so
                // tests can assert its real type. The following throw is never reached and only
                // lets the block end without a return value.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }

    /// <summary>
    /// A counter whose samples the test gives.
    /// </summary>
    class GivenCounter : PerformanceCounterWrapper
    {
        private readonly Queue<float> values;

        public GivenCounter(string counterName, params float[] values) : base(counterName)
        {
            this.values = new Queue<float>(values);
            // values here is the params array, which shadows the field, so exactly one sample is
            // taken per given value, even though each sample dequeues from the field.
            foreach (float value in values)
            {
                TakeSample();
            }
            calcAvg();
        }

        protected override float nextValue()
        {
            // Dequeue throws InvalidOperationException once the given values are used up.
            return values.Dequeue();
        }
    }
}
