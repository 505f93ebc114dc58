using System;

using Selraren.Media;

namespace Selraren.Formats.Thbgm {
  /// <summary>
  /// The PCM layout of a track's data.
  /// </summary>
  public class BgmStreamFormat {
    public int SamplesPerSecond { get; private set; }
    public int Channels { get; private set; }
    public int BitsPerSample { get; private set; }

    public int BlockAlign {
      get { return this.Channels * this.BitsPerSample / 8; }
    }

    public int BytesPerSecond {
      get { return this.SamplesPerSecond * this.BlockAlign; }
    }

    public BgmStreamFormat(int samplesPerSecond, int channels, int bitsPerSample)
    {
      this.SamplesPerSecond = samplesPerSecond;
      this.Channels = channels;
      this.BitsPerSample = bitsPerSample;
    }

    /// <summary>
    /// The bytes of the whole frames that fit in the time, rounded down; computed from ticks in
    /// integers, so 1 s at 44.1 kHz stereo is exactly 176,400 bytes.
    /// </summary>
    public long ToAlignedByteCount(TimeSpan time)
    {
      var ticks = time.Ticks;
      var frames = (ticks / TimeSpan.TicksPerSecond) * this.SamplesPerSecond +
                   (ticks % TimeSpan.TicksPerSecond) * this.SamplesPerSecond / TimeSpan.TicksPerSecond;

      return frames * this.BlockAlign;
    }

    /// <summary>
    /// The time of a byte count, rounded up to the next tick, so that ToAlignedByteCount gives the
    /// same frame back.
    /// </summary>
    internal TimeSpan ToTimeSpan(long bytes)
    {
      var frames = bytes / this.BlockAlign;
      var ticks = (frames / this.SamplesPerSecond) * TimeSpan.TicksPerSecond +
                  ((frames % this.SamplesPerSecond) * TimeSpan.TicksPerSecond + this.SamplesPerSecond - 1) / this.SamplesPerSecond;

      return TimeSpan.FromTicks(ticks);
    }

    public long AlignOffset(long offset)
    {
      return offset - offset % this.BlockAlign;
    }

    public WaveFormatEx GetWaveFormatEx()
    {
      return new WaveFormatEx {
        FormatTag = WaveFormatEx.WaveFormatPcm,
        Channels = (ushort)this.Channels,
        SamplesPerSecond = this.SamplesPerSecond,
        AverageBytesPerSecond = this.BytesPerSecond,
        BlockAlign = (ushort)this.BlockAlign,
        BitsPerSample = (ushort)this.BitsPerSample,
      };
    }
  }
}
