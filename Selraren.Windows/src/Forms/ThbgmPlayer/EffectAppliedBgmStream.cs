/*
 * Plays a track through BgmStream with an Effect applied. The base stream is opened with unlimited
 * repeats, and reading goes through a fixed-size chunk. FillBuffer fills each chunk, fades its
 * 16-bit stereo frames between FadingStart and the end of the fade, zeroes the data after the
 * fade, cuts the stream off where the trailing silence ends, and records which Part the chunk lies
 * in. Read copies from the chunk and refills it when empty. Position and Seek discard the chunk so
 * that the next Read refills from the new place.
 */
using System;
using System.IO;
using System.ComponentModel;

using Selraren.Formats.Thbgm;

namespace Selraren.Windows.Forms.ThbgmPlayer {
  public class EffectAppliedBgmStream : BgmStream {
    /// <summary>
    /// Stays false while the base constructor runs and effect is still null; until then Length
    /// falls back to base.Length.
    /// </summary>
    private bool constructed = false;
    /// <summary>
    /// bufferOffset is the next unread byte, bufferRemain is the count of unread bytes, and
    /// eofReached means no further chunk should be read.
    /// </summary>
    private byte[] buffer;
    private int bufferOffset;
    private int bufferRemain;
    private bool eofReached;

    /// <summary>
    /// The default chunk holds one second of audio.
    /// </summary>
    public EffectAppliedBgmStream(string path,
                                  TrackInfo trackInfo,
                                  int timesToRepeat,
                                  bool loadOnMemory,
                                  Effect effect)
      : this(path, trackInfo, timesToRepeat, loadOnMemory, effect, trackInfo.StreamFormat.BytesPerSecond)
    {
    }

    /// <summary>
    /// With unlimited repeats, the end of the stream comes from FillBuffer's cut at the effect's
    /// total length.
    /// </summary>
    public EffectAppliedBgmStream(string path,
                                  TrackInfo trackInfo,
                                  int timesToRepeat,
                                  bool loadOnMemory,
                                  Effect effect,
                                  int bufferSize)
      : base(path, trackInfo, Repeat.Infinite, loadOnMemory)
    {
      if (effect == null)
        throw new ArgumentNullException("effect");
      // The chunk size must be whole frames so each refill starts on a frame boundary; for 16-bit
      // stereo (BlockAlign 4), 176400 passes and 176402 throws.
      if ((bufferSize % trackInfo.StreamFormat.BlockAlign) != 0)
        throw new ArgumentException("must be n times of block align", "bufferSize");

      this.constructed = true;
      this.buffer = new byte[bufferSize];
      this.bufferOffset = 0;
      this.bufferRemain = 0;
      this.effect = effect;
    }

    private readonly Effect effect;
    public Effect Effect {
      get { return effect; }
    }

    public override long Length {
      get {
        if (constructed)
          return (this.Format.ToAlignedByteCount(effect.TotalLength));
        else
          return base.Length;
      }
    }

    public override long Position {
      get {
        // The base stream runs ahead by the unread bytes. For example, a 176400-byte chunk read
        // from 0 with 1000 bytes taken gives 176400 - 175400 = 1000.
        return base.Position - this.bufferRemain;
      }
      set {
        base.Position = value;
        this.DiscardBuffer();
      }
    }

    private EffectAppliedBgmStreamPart part;
    public EffectAppliedBgmStreamPart Part {
      get { return this.part; }
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
      // The position is read before DiscardBuffer, because once bufferRemain is zeroed it would
      // return the read-ahead base position.
      var prev = this.Position;

      this.DiscardBuffer();
      switch (origin) {
        case SeekOrigin.Begin:
          return base.Seek(this.Format.AlignOffset(offset), SeekOrigin.Begin);
        case SeekOrigin.Current:
          return base.Seek(this.Format.AlignOffset(prev + offset), SeekOrigin.Begin);
        case SeekOrigin.End:
          throw new NotSupportedException();
        default:
          throw new InvalidEnumArgumentException("origin", (int)origin, typeof(SeekOrigin));
      }
    }

    public override int Read(byte[] array, int offset, int count)
    {
      if (array == null)
        throw new ArgumentNullException("array");
      if (count < 0)
        throw new ArgumentOutOfRangeException("count", "must be zero or positive number");
      if (offset < 0)
        throw new ArgumentOutOfRangeException("offset", "must be zero or positive number");
      if (array.Length < (count + offset))
        throw new ArgumentException("array.Length < count + offset");

      int totalReadBytes = 0;

      // Example: count 10 with 4 bytes left copies 4, refills, copies 6 and returns 10. At the end
      // of the stream the bytes copied so far are returned, possibly 0.
      while (true) {
        if (this.bufferRemain == 0) { // buffer is empty
          if (this.eofReached) // buffer is empty, and end of file is reached
            return totalReadBytes;
          else
            this.FillBuffer(ref this.eofReached);
        }

        if (count <= this.bufferRemain) { // read requested size can be filled by buffer
          Buffer.BlockCopy(this.buffer, this.bufferOffset, array, offset, count);
          this.bufferOffset += count;
          this.bufferRemain -= count;
          return (totalReadBytes + count);
        }
        else { // read requested size cannot be filled by buffer
          Buffer.BlockCopy(this.buffer, this.bufferOffset, array, offset, this.bufferRemain);
          offset += this.bufferRemain;
          count -= this.bufferRemain;
          totalReadBytes += this.bufferRemain;
          this.bufferRemain = 0;
        }
      }
    }

    private void DiscardBuffer()
    {
      // Clearing eofReached makes the next Read refill from the base stream's current position.
      this.bufferOffset = this.buffer.Length;
      this.bufferRemain = 0;
      this.eofReached = false;
    }

    private void FillBuffer(ref bool eof)
    {
      // The previous refill already hit the end, so the base stream is not read again.
      if (eof) {
        this.bufferOffset = this.buffer.Length;
        this.bufferRemain = 0;
        this.part = EffectAppliedBgmStreamPart.EndOfStream;
        return;
      }

      // Byte position of the chunk's first byte; every boundary below is compared against it.
      long start = base.Position;

      this.bufferOffset = 0;
      this.bufferRemain = base.Read(this.buffer, 0, this.buffer.Length);

      if (this.bufferRemain < this.buffer.Length) // stream remain buffer's length
        eof = true;

      var fadingStart = this.Format.ToAlignedByteCount(effect.FadingStart);

      // The comparison is strict, so a chunk ending exactly at the fade start goes on to the fade
      // path, where every frame is skipped.
      if (start + this.bufferRemain < fadingStart) {
        // this buffer is all intro/loop part
        if (RepeatedTimes <= 0)
          this.part = EffectAppliedBgmStreamPart.Intro;
        else
          this.part = EffectAppliedBgmStreamPart.Loop;
        return;
      }

      var fadingEnd = fadingStart + this.Format.ToAlignedByteCount(effect.FadingLength);
      long fadingRemain;

      // None has no case here, so its frames are not scaled, but data after the fade end is still
      // zeroed below.
      switch (effect.FadingCurveType) {
        case FadingCurveType.Linear:
        case FadingCurveType.Exponential:
        case FadingCurveType.Logarithmic:
        case FadingCurveType.Trigonometrical:
          var loopedOffset = start - fadingStart;
          double fadingDuration = fadingEnd - fadingStart;

          // Only 16-bit stereo is handled; other formats throw as soon as a chunk reaches the
          // fade.
          if ((this.Format.Channels == 2) && (this.Format.BitsPerSample == 16)) {
            unsafe {
              fixed (byte* p = this.buffer) { // pinned
                var ptr = p;
                for (int i = 0; i < this.bufferRemain; i += sizeof(short) * 2) {
                  if (loopedOffset < 0) { // intro/loop part
                    ptr += sizeof(short) * 2;
                    loopedOffset += sizeof(short) * 2;
                    continue;
                  }
                  else if (fadingDuration <= loopedOffset) // trailing silence part
                    break;

                  // A 20 s fade at 176400 bytes per second spans 3528000 bytes, so a frame 882000
                  // bytes in gets a volume of 0.75 before the curve is applied.
                  var volume = 1.0 - (loopedOffset / fadingDuration);

                  if (effect.FadingCurveType == FadingCurveType.Exponential) {
                    volume = Effect.CalculateVolumeExponential(volume, effect.FadingCurveCoefficient);
                  }
                  else if (effect.FadingCurveType == FadingCurveType.Logarithmic) {
                    volume = Effect.CalculateVolumeLogarithmic(volume, effect.FadingCurveCoefficient);
                  }
                  else if (effect.FadingCurveType == FadingCurveType.Trigonometrical) {
                    volume = Effect.CalculateVolumeTrigonometical(volume, effect.FadingCurveCoefficient);
                  }

                  var left = (*(short*)ptr) * volume;
                  var right = (*(short*)(ptr + sizeof(short))) * volume;
                  // The cast truncates toward zero. Every curve keeps the volume within 0..1, so
                  // the scaled value fits in a short, and it is written back little-endian in
                  // place.
                  var leftSample = (ushort)(short)left;
                  var rightSample = (ushort)(short)right;

                  *(ptr++) = (byte)(leftSample & 0xff);
                  *(ptr++) = (byte)((leftSample >> 8) & 0xff);
                  *(ptr++) = (byte)(rightSample & 0xff);
                  *(ptr++) = (byte)((rightSample >> 8) & 0xff);

                  loopedOffset += sizeof(short) * 2;
                }
              } // pinned
            } // unsafe
          }
          else {
            throw new NotSupportedException();
          }
          break;
      }

      // The fade ends beyond this chunk, so there is nothing to zero yet.
      if (start + this.bufferRemain < fadingEnd) { // this buffer includes end of fading
        this.part = EffectAppliedBgmStreamPart.FadeOut;
        return;
      }

      // Bytes from fadingRemain onward lie past the fade end; a negative value means the whole
      // chunk does.
      fadingRemain = fadingEnd - start;
      if (fadingRemain < 0)
        Array.Clear(this.buffer, 0, this.buffer.Length); // clear all buffer
      else {
        for (long i = fadingRemain; i < this.bufferRemain; i++) // clear partially (fading out)
          this.buffer[i] = 0;
      }

      var trailingSilenceEnd = fadingEnd + this.Format.ToAlignedByteCount(effect.TrailingSilenceLength);
      long remainBufferSize;

      if (start + this.bufferRemain < trailingSilenceEnd) {
        // this buffer is all trailing silence part
        this.part = EffectAppliedBgmStreamPart.TrailingSilence;
        return;
      }

      // Trims the chunk to end at the trailing silence end; with zero silence that is the fade
      // end.
      remainBufferSize = trailingSilenceEnd - start;
      if (remainBufferSize < 0)
        remainBufferSize = 0;

      this.bufferRemain = (int)remainBufferSize;
      this.part = EffectAppliedBgmStreamPart.EndOfStream;
      // The next refill reports EndOfStream without reading the base stream.
      eof = true;
      return;
    }
  }
}
