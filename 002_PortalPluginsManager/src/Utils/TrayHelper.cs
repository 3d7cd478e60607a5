using System;
using System.Runtime.InteropServices;

namespace PortalPluginsManager.Utils
{
    /// <summary>
    /// Removes icons left in the notification area by processes that ended without removing them.
    /// </summary>
    public static class TrayHelper
    {
        private const uint WM_MOUSEMOVE = 0x0200;

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);

        [DllImport("user32.dll")]
        private static extern bool GetClientRect(IntPtr hWnd, out RECT lpRect);

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Moves the mouse over every icon of the visible tray and of the overflow area, so the
        /// shell drops the icons whose owner has gone.
        /// </summary>
        public static void RefreshTrayArea()
        {
            IntPtr systemTray = FindWindow("Shell_TrayWnd", null);
            IntPtr notifyArea = FindWindowEx(systemTray, IntPtr.Zero, "TrayNotifyWnd", null);
            IntPtr pager = FindWindowEx(notifyArea, IntPtr.Zero, "SysPager", null);
            RefreshTrayArea(FindWindowEx(pager, IntPtr.Zero, "ToolbarWindow32", null));

            IntPtr overflow = FindWindow("NotifyIconOverflowWindow", null);
            RefreshTrayArea(FindWindowEx(overflow, IntPtr.Zero, "ToolbarWindow32", null));
        }

        private static void RefreshTrayArea(IntPtr toolbar)
        {
            if (toolbar == IntPtr.Zero)
                return;

            RECT rect;
            GetClientRect(toolbar, out rect);
            for (int x = 0; x < rect.right; x += 5)
                for (int y = 0; y < rect.bottom; y += 5)
                    SendMessage(toolbar, WM_MOUSEMOVE, IntPtr.Zero, (IntPtr)((y << 16) + x));
        }
    }
}
