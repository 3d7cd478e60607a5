using System;
using System.IO.Ports;
using System.Text;
using System.Threading;

namespace PortalPluginsManager.Utils
{
    /// <summary>
    /// One serial port, configured through its string properties before OpenPort. Text received
    /// while the port is open collects in DataStream until flushBuffers clears it.
    /// </summary>
    public class COMPortManager : IDisposable
    {
        private SerialPort port = new SerialPort();
        private Thread reader;
        private bool disposed;

        public string PortName { get; set; }
        public string Parity { get; set; } = "None";
        public string StopBits { get; set; } = "One";
        public string DataBits { get; set; } = "8";
        public string BaudRate { get; set; } = "38400";

        /// <summary>
        /// Everything received since the port was opened or last flushed. Each byte is one
        /// character (Latin-1), so binary replies keep their values.
        /// </summary>
        public StringBuilder DataStream { get; } = new StringBuilder();

        public bool IsDisposed { get { return disposed; } }

        public bool IsOpen { get { return port.IsOpen; } }

        public bool OpenPort()
        {
            try
            {
                if (port.IsOpen)
                    port.Close();

                port.PortName = PortName;
                port.BaudRate = Convert.ToInt32(BaudRate);
                port.DataBits = Convert.ToInt32(DataBits);
                port.Parity = (Parity)Enum.Parse(typeof(Parity), Parity);
                port.StopBits = (StopBits)Enum.Parse(typeof(StopBits), StopBits);
                port.Encoding = Encoding.GetEncoding(28591);
                port.Open();

                reader = new Thread(ReadLoop) { IsBackground = true };
                reader.Start(port);
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("OpenPort " + PortName + ": " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Polls the port and appends what arrives, until the port is closed.
        /// </summary>
        private void ReadLoop(object state)
        {
            SerialPort open = (SerialPort)state;
            try
            {
                while (open.IsOpen)
                {
                    if (open.BytesToRead > 0)
                    {
                        string received = open.ReadExisting();
                        lock (DataStream)
                            DataStream.Append(received);
                    }
                    else
                    {
                        Thread.Sleep(10);
                    }
                }
            }
            catch (Exception)
            {
                // The port was closed while reading.
            }
        }

        public void ClosePort()
        {
            if (port.IsOpen)
                port.Close();
            if (reader != null)
                reader.Join(500);
            reader = null;
        }

        public void WriteData(string data)
        {
            port.Write(data);
        }

        /// <summary>
        /// Drops what is waiting in the port's buffers and what DataStream holds.
        /// </summary>
        public void flushBuffers()
        {
            if (port.IsOpen)
            {
                port.DiscardInBuffer();
                port.DiscardOutBuffer();
            }
            lock (DataStream)
                DataStream.Clear();
        }

        public void Dispose()
        {
            if (disposed)
                return;
            ClosePort();
            port.Dispose();
            disposed = true;
        }
    }
}
