using System;
using System.IO;
using System.Threading;

using Selraren.Media.Alsa;

namespace Selraren.Media {
  /// <summary>
  /// Plays a 16-bit PCM stream on ALSA's default device from a background thread. The device is
  /// opened by PlayAsync, so a player can be made where there is no device.
  /// </summary>
  public class PcmStreamPlayer {
    public const string DeviceName = "default";

    public event EventHandler PlayDone;

    private readonly object sync = new object();
    private Thread thread;
    private Stream stream;
    private WaveFormatEx format;
    private bool stopRequested;
    private bool playing;
    private bool pausing;
    private bool repeat;
    private int volume = 100;

    public static PcmStreamPlayer Create()
    {
      return new PcmStreamPlayer();
    }

    protected PcmStreamPlayer()
    {
    }

    /// <summary>
    /// True from PlayAsync until Stop or the end of the stream, paused or not.
    /// </summary>
    public bool Playing {
      get { lock (this.sync) return this.playing; }
    }

    public bool Pausing {
      get { lock (this.sync) return this.playing && this.pausing; }
    }

    /// <summary>
    /// When set, the end of the stream starts it again from 0.
    /// </summary>
    public bool Repeat {
      get { lock (this.sync) return this.repeat; }
      set { lock (this.sync) this.repeat = value; }
    }

    /// <summary>
    /// 0..100; samples are scaled by Volume / 100.
    /// </summary>
    public int Volume {
      get { lock (this.sync) return this.volume; }
      set {
        lock (this.sync)
          this.volume = Math.Min(Math.Max(value, 0), 100);
      }
    }

    /// <summary>
    /// The stream position as time; zero when nothing plays. Setting it seeks to the frame at or
    /// before that time.
    /// </summary>
    public TimeSpan Position {
      get {
        lock (this.sync) {
          if (!this.playing)
            return TimeSpan.Zero;

          return TimeSpan.FromTicks((long)(this.stream.Position * (decimal)TimeSpan.TicksPerSecond / this.format.AverageBytesPerSecond));
        }
      }
      set {
        lock (this.sync) {
          if (!this.playing)
            return;

          var bytes = (long)((decimal)value.Ticks * this.format.AverageBytesPerSecond / TimeSpan.TicksPerSecond);

          this.stream.Position = bytes - bytes % this.format.BlockAlign;
        }
      }
    }

    /// <summary>
    /// Stops what plays, opens the device and starts playing the stream from where it stands;
    /// returns at once.
    /// </summary>
    public void PlayAsync(Stream stream, WaveFormatEx format, bool repeat)
    {
      if (stream == null)
        throw new ArgumentNullException("stream");
      if (format == null)
        throw new ArgumentNullException("format");
      if (format.FormatTag != WaveFormatEx.WaveFormatPcm || format.BitsPerSample != 16)
        throw new NotSupportedException("only 16-bit PCM is supported");

      Stop();

      var device = new PcmDevice(DeviceName, format.Channels, format.SamplesPerSecond);

      lock (this.sync) {
        this.stream = stream;
        this.format = format;
        this.repeat = repeat;
        this.stopRequested = false;
        this.pausing = false;
        this.playing = true;

        this.thread = new Thread(() => Run(device)) {
          IsBackground = true,
          Name = "PcmStreamPlayer",
        };
        this.thread.Start();
      }
    }

    /// <summary>
    /// Stops playing and waits for the playing thread; raises no PlayDone.
    /// </summary>
    public void Stop()
    {
      Thread running;

      lock (this.sync) {
        running = this.thread;
        this.thread = null;
        this.stopRequested = true;
        Monitor.PulseAll(this.sync);
      }

      if (running != null && running != Thread.CurrentThread)
        running.Join();
    }

    public void Pause()
    {
      lock (this.sync)
        this.pausing = true;
    }

    public void Resume()
    {
      lock (this.sync) {
        this.pausing = false;
        Monitor.PulseAll(this.sync);
      }
    }

    /// <summary>
    /// Stops playing; the device is freed when the playing thread ends.
    /// </summary>
    public void Close()
    {
      Stop();
    }

    protected virtual void OnPlayDone(EventArgs e)
    {
      var h = PlayDone;

      if (h != null)
        h(this, e);
    }

    private void Run(PcmDevice device)
    {
      // A tenth of a second a write, in whole frames.
      var buffer = new byte[Math.Max(this.format.AverageBytesPerSecond / 10 / this.format.BlockAlign, 1) * this.format.BlockAlign];
      var ended = false;

      try {
        while (true) {
          int count;
          int currentVolume;

          lock (this.sync) {
            while (this.pausing && !this.stopRequested)
              Monitor.Wait(this.sync);

            if (this.stopRequested)
              break;

            count = ReadFully(this.stream, buffer);

            if (count == 0) {
              if (!this.repeat) {
                ended = true;
                break;
              }

              this.stream.Position = 0;
              continue;
            }

            currentVolume = this.volume;
          }

          count -= count % this.format.BlockAlign;

          if (currentVolume < 100)
            ScaleSamples(buffer, count, currentVolume);

          device.Write(buffer, 0, count);
        }

        if (ended)
          device.Drain();
        else
          device.Drop();
      }
      finally {
        // Closing waits until the device has taken everything.
        device.Close();

        lock (this.sync) {
          this.playing = false;
          this.stream = null;
          // A Stop from now on has nothing to wait for, and one that came first cancels PlayDone.
          if (this.thread == Thread.CurrentThread)
            this.thread = null;
          ended = ended && !this.stopRequested;
        }
      }

      if (ended)
        OnPlayDone(EventArgs.Empty);
    }

    private static int ReadFully(Stream stream, byte[] buffer)
    {
      var total = 0;

      while (total < buffer.Length) {
        var read = stream.Read(buffer, total, buffer.Length - total);

        if (read <= 0)
          break;

        total += read;
      }

      return total;
    }

    private static void ScaleSamples(byte[] buffer, int count, int volume)
    {
      for (var i = 0; i + 1 < count; i += sizeof(short)) {
        var sample = (short)(buffer[i] | (buffer[i + 1] << 8)) * volume / 100;

        buffer[i] = (byte)(sample & 0xff);
        buffer[i + 1] = (byte)((sample >> 8) & 0xff);
      }
    }
  }
}
