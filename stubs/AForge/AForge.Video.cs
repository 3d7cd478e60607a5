// Stand-in for the AForge.NET video libraries (AForge.Video, AForge.Video.DirectShow): only the members
// 002_PortalPluginsManager calls. The camera's behaviour is written by the webcam issue.
using System;
using System.Collections;
using System.Drawing;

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

    public class FilterInfoCollection : CollectionBase
    {
        public FilterInfoCollection(Guid category)
        {
            throw new NotImplementedException();
        }

        public FilterInfo this[int index] { get { return (FilterInfo)InnerList[index]; } }
    }

    public class VideoCaptureDevice
    {
        public VideoCaptureDevice() { }

        public VideoCaptureDevice(string deviceMoniker) { }

        public event AForge.Video.NewFrameEventHandler NewFrame;

        public bool IsRunning { get { return false; } }

        public void Start() { throw new NotImplementedException(); }

        public void Stop() { throw new NotImplementedException(); }
    }
}
