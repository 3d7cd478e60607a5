using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace PortalPlugins.Tests.Support
{
    /// <summary>
    /// The test process's UI thread, started when the test assembly loads and pumping to the end, as
    /// the program's main thread does. Mono runs every form's await continuations on the thread that
    /// created the process's first control, so that must be a thread that lives and pumps: this one.
    /// </summary>
    public static class UiThread
    {
        private static readonly ManualResetEvent ready = new ManualResetEvent(false);
        private static Control pump;

        [ModuleInitializer]
        internal static void Start()
        {
            var thread = new Thread(() =>
            {
                pump = new Control();
                IntPtr handle = pump.Handle;
                ready.Set();
                Application.Run();
            }) { IsBackground = true, Name = "UI" };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
        }

        /// <summary>
        /// Starts work on the UI thread (it may show modal forms) and returns the wait for its result;
        /// the caller meanwhile acts as the person in front of the forms.
        /// </summary>
        public static Func<T> Run<T>(Func<T> work)
        {
            ready.WaitOne();
            T result = default(T);
            Exception error = null;
            var done = new ManualResetEvent(false);
            pump.BeginInvoke((MethodInvoker)(() => { try { result = work(); } catch (Exception e) { error = e; } finally { done.Set(); } }));
            return () => { Assert.True(done.WaitOne(30000), "the UI work did not end"); if (error != null) throw error; return result; };
        }
    }
}

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}
