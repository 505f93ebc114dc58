/*
 * Starts the example: visual styles on, then MainForm runs until closed.
 */
using System;
using System.Windows.Forms;

namespace ThbgmPlayerExample {
  internal static class Program {
    [STAThread]
    private static void Main()
    {
      Application.EnableVisualStyles();
      Application.Run(new MainForm());
    }
  }
}
