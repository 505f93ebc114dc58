namespace Selraren.Windows.Forms {
  internal static class NativeMethods {
    /// <summary>
    /// Extended window style: siblings beneath are painted first, so the window looks transparent.
    /// </summary>
    public const int WS_EX_TRANSPARENT = 0x20;
  }
}
