/*
 * Finds a top-level window by its title through coredll and brings it forward, so a caller can
 * detect an instance that is already running and show it instead. IsAppRunning looks up the window
 * by name alone and raises it when found. ActivateWindowByHandle first reads the window's
 * placement into managed classes laid out like the native placement, point and rectangle
 * structures. It then either restores a minimized window or only sets the window to the
 * foreground.
 */
using System;
using System.Runtime.InteropServices;

namespace solrilin.minicooper.ui
{
    public class AppControl
    {
        [DllImport("coredll", EntryPoint = "FindWindow")]
        static extern uint FindWindow(string className, string windowName);

        [DllImport("coredll", EntryPoint = "SetForegroundWindow")]
        static extern bool SetForegroundWindow(uint hWnd);

        [DllImport("coredll", EntryPoint = "ShowWindow", SetLastError = true)]
        static extern uint ShowWindow(uint hwnd, int showCommand);

        [DllImport("coredll", EntryPoint = "GetWindowPlacement", SetLastError = true)]
        static extern uint GetWindowPlacement(UInt32 hwnd,
                    [In, Out] ManagedWindowPlacement lpwndpl);

        //These come from WinUser.h
        private const int WM_ACTIVATE = 0x0006;

        private const int WA_CLICKACTIVE = 2;

        /// <summary>
        /// Field order and Int32 sizes must match the native POINT layout for marshalling.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private class ManagedPt
        {
            public Int32 x;
            public Int32 y;

            public ManagedPt() { }
            public ManagedPt(Int32 x, Int32 y)
            {
                this.x = x;
                this.y = y;
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        private class ManagedRect
        {
            public Int32 x;
            public Int32 y;
            public Int32 right;
            public Int32 bottom;

            public ManagedRect() { }
            public ManagedRect(Int32 x, Int32 y, Int32 right, Int32 bottom)
            {
                this.x = x;
                this.y = y;
                this.right = right;
                this.bottom = bottom;
            }
        }

        /// <summary>
        /// Declared as a class so it is passed by reference. Its fields must stay in native order:
        /// length, flags, show command, minimized and maximized positions, then the normal
        /// rectangle.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private class ManagedWindowPlacement
        {
            public UInt32 length;
            public UInt32 flags;
            public UInt32 showCmd;
            public ManagedPt minPosition;
            public ManagedPt maxPosition;
            public ManagedRect normalPosition;

            public ManagedWindowPlacement()
            {
                // GetWindowPlacement expects length to hold the structure's size before the call.
                this.length = (UInt32)Marshal.SizeOf(this);
            }
        }

        private const int SW_SHOWNORMAL = 1;
        private const int SW_SHOWMINIMIZED = 2;

        private const int SW_SHOWMAXIMIZED = 3;

        //WindowPlacement flags
        private const int WPF_RESTORETOMAXIMIZED = 2;

        public static bool IsAppRunning(String appname)
        {
            // A null class name matches any window class; a result of 0 means no window has that
            // title.
            uint hWnd = FindWindow(null, appname);
            if (0 != hWnd)
            {
                //app already running, bring to front
                SetForegroundWindow(hWnd);
                return true;
            }

            return false;
        }

        //Help function to find the MAIN window handle.
        static uint FindWindow(string windowName)
        {
            return FindWindow(null, windowName);
        }

        //Help function to bring window to restore state if it was originally maximized.
        public static void ActivateWindowByHandle(uint hwndInstance)
        {
            //Get more info about the specified window
            ManagedWindowPlacement mwp = new ManagedWindowPlacement();
            GetWindowPlacement(hwndInstance, mwp);

            if (mwp.showCmd == SW_SHOWMINIMIZED)
            {
                // The test is an exact match. Flags of 2 give SW_SHOWMAXIMIZED (3), while 0, or 3
                // with another bit set, gives SW_SHOWNORMAL (1).
                int newWindowState = (mwp.flags == WPF_RESTORETOMAXIMIZED) ? SW_SHOWMAXIMIZED : SW_SHOWNORMAL;
                ShowWindow(hwndInstance, newWindowState);
            }
            else
            {
                // A window that is not minimized keeps its size and is only brought to the front.
                SetForegroundWindow(hwndInstance);
            }
        }
    }
}
