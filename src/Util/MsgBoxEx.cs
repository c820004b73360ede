/*
 * Shows a standard message box centred over its owner form instead of where Windows would place
 * it. Show installs a CBT hook just before MessageBox.Show. When the box is about to be activated,
 * HookProc reads both window rectangles, moves the box to the owner's centre and removes the hook.
 * The owner handle and the hook handle are kept in static fields that both methods share, so each
 * Show call positions exactly one box. The hook watches only the calling thread, which is the
 * thread MessageBox.Show creates the box on.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DML2.Util
{
    // MessageBox.Showを親フォームの中心に表示するため
    public static class MsgBoxEx
    {
        private static IntPtr hOwner = IntPtr.Zero;
        private static IntPtr hHook = IntPtr.Zero;
        // Held here, so the delegate handed to the native hook is not collected while it is set.
        private static readonly Win32API.HOOKPROC hookProc = HookProc;

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return Show(owner, text, caption, buttons, icon, MessageBoxDefaultButton.Button1);
        }
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButtons)
        {
            hOwner = owner.Handle;
            // The owner's module instance handle and the current thread ID limit the hook to this
            // thread's windows.
            IntPtr hInstance = Win32API.GetWindowLong(owner.Handle, Win32API.GWL_HINSTANCE);
            IntPtr threadId = Win32API.GetCurrentThreadId();
            hHook = Win32API.SetWindowsHookEx(
                        Win32API.WH_CBT, hookProc, hInstance, threadId);
            // MessageBox.Show blocks until the user closes the box, and the hook fires during that
            // call, just before the box first becomes active.
            return MessageBox.Show(owner, text, caption, buttons, icon, defaultButtons);
        }

        private static IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam)
        {
            // Only the activation notice is handled; every other CBT code passes straight through
            // and leaves the hook in place.
            if (nCode == Win32API.HCBT_ACTIVATE)
            {
                Win32API.RECT rectOwner;
                Win32API.GetWindowRect(hOwner, out rectOwner);
                Win32API.RECT rectDlg;
                Win32API.GetWindowRect(wParam, out rectDlg);

                //親ウィンドウの中央の座標を計算
                int x = rectOwner.Left + (rectOwner.Width - rectDlg.Width) / 2;
                int y = rectOwner.Top + (rectOwner.Height - rectDlg.Height) / 2;

                //計算した座標に移動
                Win32API.SetWindowPos(wParam, 0, x, y, 0, 0,
                    Win32API.SWP_NOSIZE | Win32API.SWP_NOZORDER | Win32API.SWP_NOACTIVATE);

                //フックを解除
                Win32API.UnhookWindowsHookEx(hHook);
                hHook = IntPtr.Zero;
            }

            //次のフックプロシージャにわたす
            return Win32API.CallNextHookEx(hHook, nCode, wParam, lParam);
        }

        private static class Win32API
        {
            #region 定数

            public const int GWL_HINSTANCE = (-6);
            public const int WH_CBT = 5;
            public const int HCBT_ACTIVATE = 5;
            public const uint SWP_NOSIZE = 0x1;
            public const uint SWP_NOZORDER = 0x4;
            public const uint SWP_NOACTIVATE = 0x10;

            #endregion

            #region 構造体

            public delegate IntPtr HOOKPROC(
                int nCode, IntPtr wParam, IntPtr lParam);

            /// <summary>
            /// Has the same layout as the Win32 RECT that GetWindowRect fills; Width and Height are
            /// derived from its screen-coordinate edges.
            /// </summary>
            public struct RECT
            {
                public int Left;
                public int Top;
                public int Right;
                public int Bottom;
                public int Width
                {
                    get { return Right - Left; }
                }
                public int Height
                {
                    get { return Bottom - Top; }
                }
            };

            #endregion

            #region DLLインポート

            [DllImport("user32.dll")]
            public static extern IntPtr GetWindowLong(
                IntPtr hWnd, int nIndex);

            [DllImport("kernel32.dll")]
            public static extern IntPtr GetCurrentThreadId();

            [DllImport("user32.dll")]
            public static extern IntPtr SetWindowsHookEx(
                int idHook, HOOKPROC lpfn, IntPtr hInstance, IntPtr threadId);

            [DllImport("user32.dll")]
            public static extern bool UnhookWindowsHookEx(IntPtr hHook);

            [DllImport("user32.dll")]
            public static extern IntPtr CallNextHookEx(
                IntPtr hHook, int nCode, IntPtr wParam, IntPtr lParam);

            [DllImport("user32.dll")]
            public static extern bool SetWindowPos(
                IntPtr hWnd,
                int hWndInsertAfter,
                int x,
                int y,
                int cx,
                int cy,
                uint uFlags);

            [DllImport("user32.dll")]
            public static extern bool GetWindowRect(
                IntPtr hWnd, out RECT lpRect);

            #endregion

        }
    }
}
