using System;
using System.Drawing;
using System.Windows.Forms;

namespace BelriBex
{
    /// <summary>
    /// Shows the IPv4 input box in a window; "OK" prints the address typed into it.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            var form = new Form { Text = "IPv4InputBox", ClientSize = new Size(260, 80) };
            var box = new IPv4InputBox { Location = new Point(10, 10) };
            if (args.Length > 0)
                box.AddressText = args[0];
            var ok = new Button { Text = "OK", Location = new Point(10, 45) };
            ok.Click += delegate { Console.WriteLine(box.AddressText); };
            form.Controls.Add(box);
            form.Controls.Add(ok);
            form.AcceptButton = ok;
            Application.Run(form);
        }
    }
}
