using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace PortalPlugins.Tests.Support
{
    /// <summary>
    /// The test process's UI thread, started when the test assembly loads and pumping to the end, as
    /// the program's main thread does. Mono runs every form's await continuations on the thread that
    /// created the process's first control, and a window thread that ends stops the invokes of the
    /// windows of later threads: so every in-process test makes and shows the program's windows
    /// here, modal dialogs included, and its own thread acts as the person in front of them.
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
            T result = default(T);
            ExceptionDispatchInfo error = null;
            var done = new ManualResetEvent(false);
            pump.BeginInvoke((MethodInvoker)(() => { try { result = work(); } catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); } finally { done.Set(); } }));
            return () => { Assert.True(done.WaitOne(30000), "the UI work did not end"); error?.Throw(); return result; };
        }

        /// <summary>
        /// Runs work on the UI thread to its end: a look at a window, or a test's whole in-process part.
        /// </summary>
        public static T Do<T>(Func<T> work)
        {
            return pump.InvokeRequired ? Run(work)() : work();
        }

        public static void Do(Action work)
        {
            Do(() => { work(); return 0; });
        }

        /// <summary>
        /// Shows a new window and runs use while it is up, then closes it as a person closes it.
        /// </summary>
        public static void Show<T>(Func<T> make, Action<T> use) where T : Form
        {
            Do(() =>
            {
                T form = make();
                try
                {
                    form.Show();
                    use(form);
                }
                finally
                {
                    if (!form.IsDisposed)
                        form.Close();
                }
            });
        }

        /// <summary>
        /// Waits until what found sees on the UI thread is there (not null, not false) and returns it.
        /// </summary>
        public static T WaitFor<T>(Func<T> found, int seconds = 20)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            for (; ; Thread.Sleep(100))
            {
                T value = default(T);
                try { value = Do(found); } catch (InvalidOperationException) { }
                if (!Equals(value, default(T)))
                    return value;
                Assert.True(DateTime.Now < end, "timed out waiting");
            }
        }

        /// <summary>Waits for the open window that which picks.</summary>
        public static Form OpenForm(Func<Form, bool> which)
        {
            return WaitFor(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.IsHandleCreated && which(f)));
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        /// <summary>The text of a control, read on the UI thread.</summary>
        public static string Text(Form form, string name)
        {
            return Do(() => Find<Control>(form, name).Text);
        }

        /// <summary>
        /// Clicks the button as a person does, once it is enabled: the click runs on the UI thread,
        /// the caller goes on.
        /// </summary>
        public static void Click(Form form, string button)
        {
            WaitFor(() => Find<Button>(form, button).Enabled);
            form.BeginInvoke((MethodInvoker)(() => Find<Button>(form, button).PerformClick()));
        }

        /// <summary>A field's value, or what a method gives, private ones included, on the UI thread.</summary>
        public static object Member(object target, string name, params object[] args)
        {
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
            FieldInfo field = target.GetType().GetField(name, flags);
            return Do(() => field != null ? field.GetValue(target) : target.GetType().GetMethod(name, flags).Invoke(target, args));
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
