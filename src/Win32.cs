using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace eQSLMaster
{
    /// <summary>
    /// WM_COPYDATA between a card and its form. Mono has no user32.dll, so SendMessage hands the
    /// message straight to the target window's own WndProc on the calling thread.
    /// </summary>
    public static class Win32
    {
        public struct COPYDATASTRUCT
        {
            public int dwData;
            public int cbData;
            public string lpData;
        }

        public static int SendMessage(IntPtr hWnd, int msg, int wParam, ref COPYDATASTRUCT data)
        {
            Control target = Control.FromHandle(hWnd);
            if (target == null)
            {
                return 0;
            }
            // The struct lives in unmanaged memory for the call, so the receiver reads it back with
            // Message.GetLParam as it would from the system.
            IntPtr lParam = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(COPYDATASTRUCT)));
            try
            {
                Marshal.StructureToPtr(data, lParam, false);
                object[] args = { Message.Create(hWnd, msg, (IntPtr)wParam, lParam) };
                typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
                return (int)((Message)args[0]).Result;
            }
            finally
            {
                Marshal.DestroyStructure(lParam, typeof(COPYDATASTRUCT));
                Marshal.FreeHGlobal(lParam);
            }
        }
    }
}
