using System;
using System.Runtime.InteropServices;

namespace Selraren.Media.Alsa {
  /// <summary>
  /// An ALSA PCM opened for playback of interleaved signed 16-bit little-endian frames.
  /// </summary>
  public sealed class PcmDevice : IDisposable {
    private const int SND_PCM_STREAM_PLAYBACK = 0;
    private const int SND_PCM_FORMAT_S16_LE = 2;
    private const int SND_PCM_ACCESS_RW_INTERLEAVED = 3;
    private const uint LatencyInMicroseconds = 100000;

    private IntPtr handle;
    private readonly int bytesPerFrame;

    public PcmDevice(string name, int channels, int samplesPerSecond)
    {
      Check(NativeMethods.snd_pcm_open(out this.handle, name, SND_PCM_STREAM_PLAYBACK, 0));

      var err = NativeMethods.snd_pcm_set_params(this.handle, SND_PCM_FORMAT_S16_LE, SND_PCM_ACCESS_RW_INTERLEAVED,
                                                 (uint)channels, (uint)samplesPerSecond, 1, LatencyInMicroseconds);
      if (err < 0) {
        Close();
        Check(err);
      }

      this.bytesPerFrame = channels * sizeof(short);
    }

    /// <summary>
    /// Writes whole frames, blocking until the device has taken them all; an underrun is
    /// recovered from.
    /// </summary>
    public unsafe void Write(byte[] buffer, int offset, int count)
    {
      var frames = count / this.bytesPerFrame;

      fixed (byte* p = buffer) {
        var ptr = p + offset;

        while (0 < frames) {
          var written = NativeMethods.snd_pcm_writei(this.handle, ptr, new IntPtr(frames)).ToInt64();

          if (written < 0) {
            Check(NativeMethods.snd_pcm_recover(this.handle, (int)written, 1));
            continue;
          }

          ptr += written * this.bytesPerFrame;
          frames -= (int)written;
        }
      }
    }

    /// <summary>
    /// Plays what is queued to its end.
    /// </summary>
    public void Drain()
    {
      NativeMethods.snd_pcm_drain(this.handle);
    }

    /// <summary>
    /// Throws away what is queued.
    /// </summary>
    public void Drop()
    {
      NativeMethods.snd_pcm_drop(this.handle);
    }

    public void Close()
    {
      if (this.handle == IntPtr.Zero)
        return;

      NativeMethods.snd_pcm_close(this.handle);
      this.handle = IntPtr.Zero;
    }

    void IDisposable.Dispose()
    {
      Close();
    }

    private static void Check(int err)
    {
      if (err < 0)
        throw new InvalidOperationException("ALSA: " + Marshal.PtrToStringAnsi(NativeMethods.snd_strerror(err)));
    }

    private static class NativeMethods {
      private const string Library = "libasound.so.2";

      [DllImport(Library)]
      public static extern int snd_pcm_open(out IntPtr pcm, string name, int stream, int mode);

      [DllImport(Library)]
      public static extern int snd_pcm_set_params(IntPtr pcm, int format, int access, uint channels, uint rate, int softResample, uint latency);

      [DllImport(Library)]
      public static extern unsafe IntPtr snd_pcm_writei(IntPtr pcm, byte* buffer, IntPtr size);

      [DllImport(Library)]
      public static extern int snd_pcm_recover(IntPtr pcm, int err, int silent);

      [DllImport(Library)]
      public static extern int snd_pcm_drain(IntPtr pcm);

      [DllImport(Library)]
      public static extern int snd_pcm_drop(IntPtr pcm);

      [DllImport(Library)]
      public static extern int snd_pcm_close(IntPtr pcm);

      [DllImport(Library)]
      public static extern IntPtr snd_strerror(int errnum);
    }
  }
}
