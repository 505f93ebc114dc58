using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace Selraren.Formats.Thbgm {
  /// <summary>
  /// One track of a game: IntroLength bytes, then RepeatLength bytes that loop, starting at Offset
  /// in its source file. FileName names the track's own file (th06), or is null when the track
  /// lies in the BGM source itself.
  /// </summary>
  public class TrackInfo {
    public ProductInfo ProductInfo { get; private set; }
    public int TrackNumber { get; private set; }
    public string Title { get; private set; }
    public string FileName { get; private set; }
    public long Offset { get; private set; }
    public long IntroLength { get; private set; }
    public long RepeatLength { get; private set; }
    public BgmStreamFormat StreamFormat { get; private set; }

    public TrackInfo(ProductInfo productInfo, int trackNumber, string title, string fileName, long offset,
                     long introLength, long repeatLength, BgmStreamFormat streamFormat)
    {
      this.ProductInfo = productInfo;
      this.TrackNumber = trackNumber;
      this.Title = title;
      this.FileName = fileName;
      this.Offset = offset;
      this.IntroLength = introLength;
      this.RepeatLength = repeatLength;
      this.StreamFormat = streamFormat;
    }

    /// <summary>
    /// Loops completed at the time: 0 until the end of the first loop, and always 0 for a track
    /// with no loop.
    /// </summary>
    public int CalculateRepeatedTimes(TimeSpan time)
    {
      return CalculateRepeatedTimes(this.StreamFormat.ToAlignedByteCount(time));
    }

    internal int CalculateRepeatedTimes(long bytes)
    {
      if (this.RepeatLength <= 0 || bytes < this.IntroLength + this.RepeatLength)
        return 0;

      return (int)((bytes - this.IntroLength) / this.RepeatLength);
    }

    /// <summary>
    /// The time at which loop n ends: intro + n loops.
    /// </summary>
    public TimeSpan CalculateRepeatPosition(int timesToRepeat)
    {
      return this.StreamFormat.ToTimeSpan(this.IntroLength + timesToRepeat * this.RepeatLength);
    }

    /// <summary>
    /// The file that holds the track's data, for a BGM source path.
    /// </summary>
    internal string GetSourceFilePath(string bgmSourcePath)
    {
      if (this.FileName == null)
        return bgmSourcePath;

      return Path.Combine(Path.GetDirectoryName(bgmSourcePath), this.FileName);
    }

    public T GetStream<T>(int timesToRepeat, params object[] args) where T : BgmStream
    {
      return GetStream<T>(this.ProductInfo.InstalledOrDefaultBgmSourcePath, timesToRepeat, false, args);
    }

    public T GetStream<T>(string path, int timesToRepeat, params object[] args) where T : BgmStream
    {
      return GetStream<T>(path, timesToRepeat, false, args);
    }

    public T GetStream<T>(int timesToRepeat, bool loadOnMemory, params object[] args) where T : BgmStream
    {
      return GetStream<T>(this.ProductInfo.InstalledOrDefaultBgmSourcePath, timesToRepeat, loadOnMemory, args);
    }

    /// <summary>
    /// Creates T through its constructor (path, trackInfo, timesToRepeat, loadOnMemory, args...);
    /// what the constructor throws is thrown as it is.
    /// </summary>
    public T GetStream<T>(string path, int timesToRepeat, bool loadOnMemory, params object[] args) where T : BgmStream
    {
      var ctorArgs = new object[4 + args.Length];

      ctorArgs[0] = path;
      ctorArgs[1] = this;
      ctorArgs[2] = timesToRepeat;
      ctorArgs[3] = loadOnMemory;
      Array.Copy(args, 0, ctorArgs, 4, args.Length);

      try {
        return (T)Activator.CreateInstance(typeof(T), ctorArgs);
      }
      catch (TargetInvocationException ex) {
        ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
        throw;
      }
    }
  }
}
