// Stand-in for the AForge.NET video libraries (AForge.Video, AForge.Video.DirectShow): only the members
// 002_PortalPluginsManager calls. The video input devices are the folders devices/camera* (PORTAL_DEVICES, else
// "devices" beside the program), each one camera named after its folder; a running camera shows the image files
// in its folder (.png, .jpg, .jpeg, .bmp, .gif, in name order, re-read for every frame) as its frames.
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;

namespace AForge.Video
{
    public class NewFrameEventArgs : EventArgs
    {
        public NewFrameEventArgs(Bitmap frame) { Frame = frame; }

        public Bitmap Frame { get; private set; }
    }

    public delegate void NewFrameEventHandler(object sender, NewFrameEventArgs eventArgs);
}

namespace AForge.Video.DirectShow
{
    public static class FilterCategory
    {
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11D0-BD3B-00A0C911CE86");
    }

    public class FilterInfo
    {
        public string Name { get; set; }
        public string MonikerString { get; set; }
    }

    /// <summary>
    /// The devices of a category present now; only video input devices exist here.
    /// </summary>
    public class FilterInfoCollection : CollectionBase
    {
        public FilterInfoCollection(Guid category)
        {
            string devices = Environment.GetEnvironmentVariable("PORTAL_DEVICES") ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "devices");
            if (category != FilterCategory.VideoInputDevice || !Directory.Exists(devices))
                return;
            foreach (string folder in Directory.GetDirectories(devices, "camera*").OrderBy(f => f, StringComparer.Ordinal))
                InnerList.Add(new FilterInfo { Name = Path.GetFileName(folder), MonikerString = folder });
        }

        public FilterInfo this[int index] { get { return (FilterInfo)InnerList[index]; } }
    }

    /// <summary>
    /// One camera: Start runs a worker thread raising NewFrame about ten times a second with the next image of
    /// the camera's folder; no image, no frame. The frame is the device's and is disposed after the handlers.
    /// </summary>
    public class VideoCaptureDevice
    {
        private static readonly string[] ImageTypes = { ".png", ".jpg", ".jpeg", ".bmp", ".gif" };
        private readonly string source;
        private Thread worker;
        private volatile bool stopping;

        public VideoCaptureDevice() { }

        public VideoCaptureDevice(string deviceMoniker) { source = deviceMoniker; }

        public event AForge.Video.NewFrameEventHandler NewFrame;

        public bool IsRunning { get { return worker != null && worker.IsAlive; } }

        public void Start()
        {
            stopping = false;
            worker = new Thread(Run) { IsBackground = true, Name = "camera " + Path.GetFileName(source) };
            worker.Start();
        }

        public void Stop()
        {
            stopping = true;
            if (worker != null)
                worker.Join();
        }

        private void Run()
        {
            for (int frame = 0; !stopping; frame++)
            {
                string[] images = Directory.Exists(source)
                    ? Directory.GetFiles(source).Where(f => ImageTypes.Contains(Path.GetExtension(f).ToLowerInvariant())).OrderBy(f => f, StringComparer.Ordinal).ToArray()
                    : new string[0];
                if (images.Length > 0)
                {
                    Bitmap bitmap = null;
                    try
                    {
                        using (var stream = new MemoryStream(File.ReadAllBytes(images[frame % images.Length])))
                        using (Image image = Image.FromStream(stream))
                            bitmap = new Bitmap(image);
                    }
                    catch (Exception)
                    {
                        // A file being written or not an image: no frame this time.
                    }
                    if (bitmap != null)
                    {
                        using (bitmap)
                            NewFrame?.Invoke(this, new AForge.Video.NewFrameEventArgs(bitmap));
                    }
                }
                Thread.Sleep(100);
            }
        }
    }
}
