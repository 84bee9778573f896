/*
 * Wraps a raw native window handle as an IWin32Window so it can own WinForms dialogs.
 */
using System.Diagnostics;
using System.Windows.Forms;

class JtWindowHandle : IWin32Window
{
  public System.IntPtr Hwnd;

  public JtWindowHandle(System.IntPtr h)
  {
    Debug.Assert(
      System.IntPtr.Zero != h,
      "expected non-null window handle");

    Hwnd = h;
  }

  public virtual System.IntPtr Handle
  {
    get { return Hwnd; }
  }
}
