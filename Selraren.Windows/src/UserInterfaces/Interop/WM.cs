/*
 * Window message identifiers for key-down, horizontal scroll and vertical scroll, with the
 * standard Win32 message values.
 */
using System;

namespace Selraren.Windows.UserInterfaces.Interop {
  [Flags]
  public enum WM {
    KEYDOWN  = 0x0100,
    HSCROLL  = 0x0114,
    VSCROLL  = 0x0115,
  }
}
