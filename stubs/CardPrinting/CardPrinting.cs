// Stand-in for the card-printing application (print/bin/Card Printing.exe): listens on
// 127.0.0.1:PrintingPort (its own .config, default 10011) for one JSON print request per
// connection {enrollType: print|printDebug, masterId, tagId, cardId, printerName, printerType,
// timeout}, prints the card and answers its status. Printing a card: the card inside the printer
// (or the next of its hopper) is docked at the print station, its face (the request's ids) is
// sent as a job to the printer's queue, and the card is ejected. The stand-in ends when the
// program that started it ends, or at once when another instance already has the port.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;
using Fargo.PrinterSDK;

namespace CardPrinting
{
    internal static class Program
    {
        private static int Main()
        {
            string bin = Path.GetDirectoryName(typeof(Program).Assembly.Location.Replace('\\', '/'));
            if (Environment.GetEnvironmentVariable("PORTAL_DEVICES") == null)
                Environment.SetEnvironmentVariable("PORTAL_DEVICES", Path.GetFullPath(Path.Combine(bin, "..", "..", "devices")));
            var listener = new TcpListener(IPAddress.Loopback, int.Parse(ConfigurationManager.AppSettings["PrintingPort"] ?? "10011"));
            try
            {
                listener.Start();
            }
            catch (SocketException)
            {
                return 0;
            }
            int parent = ParentId();
            new Thread(() => { while (ParentId() == parent) Thread.Sleep(1000); Environment.Exit(0); }) { IsBackground = true }.Start();
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    try
                    {
                        NetworkStream stream = client.GetStream();
                        byte[] reply = Encoding.UTF8.GetBytes(Answer(ReadRequest(stream)));
                        stream.Write(reply, 0, reply.Length);
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        }

        private static int ParentId()
        {
            string stat = File.ReadAllText("/proc/self/stat");
            return int.Parse(stat.Substring(stat.LastIndexOf(')') + 2).Split(' ')[1]);
        }

        /// <summary>
        /// Reads until the bytes received make one whole JSON object.
        /// </summary>
        private static Dictionary<string, object> ReadRequest(Stream stream)
        {
            var received = new MemoryStream();
            byte[] buffer = new byte[1024];
            while (true)
            {
                int n = stream.Read(buffer, 0, buffer.Length);
                if (n == 0)
                    throw new IOException("no request");
                received.Write(buffer, 0, n);
                try
                {
                    return new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(Encoding.UTF8.GetString(received.ToArray()));
                }
                catch (ArgumentException)
                {
                }
            }
        }

        private static string Answer(Dictionary<string, object> request)
        {
            Func<string, string> field = key => request.ContainsKey(key) && request[key] != null ? request[key].ToString() : "";
            string type = field("enrollType"), masterId = field("masterId"), printer = field("printerName"), job = "";
            string status;
            if (type != "print" && type != "printDebug")
                status = "error - unknown request " + type;
            else if (masterId == "")
                status = "error - no masterId";
            else
            {
                try
                {
                    new Movement(printer).MoveTo(Station.Station1, 1);
                    if (new PrinterInfo(printer).StationStatus(Station.Station1) == StationStatus.Empty)
                        status = "error - no card in the printer";
                    else
                    {
                        string title = type == "printDebug" ? "Test card " + masterId : "Card " + field("cardId") + " of " + masterId;
                        string face = "masterId: " + masterId + "\ntagId: " + field("tagId") + "\ncardId: " + field("cardId") + "\nprinterType: " + field("printerType") + "\n";
                        status = Print(printer, title, face, out job);
                        new Movement(printer).MoveTo(Station.Station1, 0);
                    }
                }
                catch (InvalidOperationException e)
                {
                    status = "error - " + e.Message;
                }
            }
            Func<string, string> quote = s => "'" + s.Replace("\\", "\\\\").Replace("'", "\\'") + "'";
            return "{'enrollType':" + quote(type) + ",'masterId':" + quote(masterId) + ",'tagId':" + quote(field("tagId")) + ",'cardId':" + quote(field("cardId")) +
                ",'printerName':" + quote(printer) + ",'job':" + quote(job) + ",'status':" + quote(status) + "}";
        }

        /// <summary>
        /// Sends the card's face to the printer's queue: "success" and the job id, or lp's error.
        /// </summary>
        private static string Print(string printer, string title, string face, out string job)
        {
            var info = new ProcessStartInfo("lp", "-d \"" + printer.Replace("\"", "") + "\" -t \"" + title.Replace("\"", "") + "\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (Process lp = Process.Start(info))
            {
                lp.StandardInput.Write(face);
                lp.StandardInput.Close();
                string output = lp.StandardOutput.ReadToEnd(), error = lp.StandardError.ReadToEnd();
                lp.WaitForExit();
                job = lp.ExitCode == 0 ? output.Replace("request id is ", "").Split(' ')[0] : "";
                return lp.ExitCode == 0 ? "success" : "error - " + error.Trim();
            }
        }
    }
}
