using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PortalPluginsManager.Utils
{
    /// <summary>
    /// While it lives, closes every message box that opens on its thread, so a library that
    /// reports through a message box does not block the caller. Use it in a using block.
    /// </summary>
    public class DialogCloser : IDisposable
    {
        private readonly Timer timer = new Timer();
        private readonly List<Form> formsBefore = new List<Form>();

        public DialogCloser()
        {
            foreach (Form form in Application.OpenForms)
                formsBefore.Add(form);

            timer.Interval = 100;
            timer.Tick += Timer_Tick;
            timer.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            for (int i = Application.OpenForms.Count - 1; i >= 0; i--)
            {
                Form form = Application.OpenForms[i];
                // Only the framework's own dialogs (the message box) are closed, never a form of
                // this program.
                if (!formsBefore.Contains(form) && form.GetType().Assembly == typeof(MessageBox).Assembly)
                    form.Close();
            }
        }

        public void Dispose()
        {
            timer.Stop();
            timer.Dispose();
        }
    }
}
