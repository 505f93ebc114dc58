using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;

namespace Selraren.Formats.Thbgm {
  /// <summary>
  /// One game. Its track table is read from the game's own files beside
  /// InstalledOrDefaultBgmSourcePath: thbgm.fmt beside thbgm.dat, or th06_NN.pos beside each WAV.
  /// </summary>
  public class ProductInfo {
    public static readonly ProductInfo Th06 = new ProductInfo("th06", "東方紅魔郷 ～ the Embodiment of Scarlet Devil", true);
    public static readonly ProductInfo Th07 = new ProductInfo("th07", "東方妖々夢 ～ Perfect Cherry Blossom", false);
    public static readonly ProductInfo Th08 = new ProductInfo("th08", "東方永夜抄 ～ Imperishable Night", false);
    public static readonly ProductInfo Th09 = new ProductInfo("th09", "東方花映塚 ～ Phantasmagoria of Flower View", false);
    public static readonly ProductInfo Th10 = new ProductInfo("th10", "東方風神録 ～ Mountain of Faith", false);
    public static readonly ProductInfo Th11 = new ProductInfo("th11", "東方地霊殿 ～ Subterranean Animism", false);
    public static readonly ProductInfo Th12 = new ProductInfo("th12", "東方星蓮船 ～ Undefined Fantastic Object", false);
    public static readonly ProductInfo Th13 = new ProductInfo("th13", "東方神霊廟 ～ Ten Desires", false);

    public static readonly ReadOnlyCollection<ProductInfo> Products = Array.AsReadOnly(new[] {
      Th06, Th07, Th08, Th09, Th10, Th11, Th12, Th13,
    });

    private const string FormatFileName = "thbgm.fmt";
    private const string BgmFileName = "thbgm.dat";
    private const int FormatRecordSize = 52;
    private const int FormatRecordNameSize = 16;
    private const int WaveDataOffset = 44;

    private readonly string id;
    private string installedBgmSourcePath;
    private string tracksSourcePath;
    private ReadOnlyCollection<TrackInfo> tracks;

    private ProductInfo(string id, string title, bool hasPerTrackBgmSource)
    {
      this.id = id;
      this.Title = title;
      this.HasPerTrackBgmSource = hasPerTrackBgmSource;
    }

    public string Title { get; private set; }

    /// <summary>
    /// True where each track is a file of its own (th06).
    /// </summary>
    public bool HasPerTrackBgmSource { get; private set; }

    /// <summary>
    /// Where FindMatchedProduct last found the game, else its default install path.
    /// </summary>
    public string InstalledOrDefaultBgmSourcePath {
      get {
        if (this.installedBgmSourcePath != null)
          return this.installedBgmSourcePath;

        var folder = Path.Combine(
          Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
          "上海アリス幻樂団",
          this.Title.Split(new[] {" ～"}, StringSplitOptions.None)[0]);

        if (this.HasPerTrackBgmSource)
          return Path.Combine(folder, "bgm", this.id + "_01.wav");
        else
          return Path.Combine(folder, BgmFileName);
      }
    }

    /// <summary>
    /// The track table beside InstalledOrDefaultBgmSourcePath; empty where there is none.
    /// </summary>
    public IEnumerable<TrackInfo> Tracks {
      get {
        var path = this.InstalledOrDefaultBgmSourcePath;

        if (this.tracks == null || this.tracksSourcePath != path) {
          this.tracks = Array.AsReadOnly(ReadTracks(Path.GetDirectoryName(path)).ToArray());
          this.tracksSourcePath = path;
        }

        return this.tracks;
      }
    }

    public override string ToString()
    {
      return this.Title;
    }

    /// <summary>
    /// The game of products that the path belongs to, or null: a file named id_*.wav (a game with
    /// a file a track), or a file beside a thbgm.fmt whose first track is named id_*. The path is
    /// kept as where that game is installed.
    /// </summary>
    public static ProductInfo FindMatchedProduct(string path, ProductInfo[] products)
    {
      if (string.IsNullOrEmpty(path) || products == null)
        return null;

      var fileName = Path.GetFileName(path);
      var firstTrackName = ReadFirstFormatRecordName(Path.GetDirectoryName(path));

      foreach (var product in products) {
        var prefix = product.id + "_";
        var matched = product.HasPerTrackBgmSource
          ? fileName.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && fileName.EndsWith(".wav", StringComparison.OrdinalIgnoreCase)
          : firstTrackName != null && firstTrackName.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);

        if (matched) {
          product.installedBgmSourcePath = path;
          return product;
        }
      }

      return null;
    }

    private static string ReadFirstFormatRecordName(string folder)
    {
      try {
        var formatPath = Path.Combine(folder ?? string.Empty, FormatFileName);

        if (!File.Exists(formatPath))
          return null;

        using (var reader = new BinaryReader(File.OpenRead(formatPath)))
          return ReadName(reader);
      }
      catch (IOException) {
        return null;
      }
    }

    private static string ReadName(BinaryReader reader)
    {
      var bytes = reader.ReadBytes(FormatRecordNameSize);

      return Encoding.ASCII.GetString(bytes).TrimEnd('\0');
    }

    private IEnumerable<TrackInfo> ReadTracks(string folder)
    {
      if (folder == null || !Directory.Exists(folder))
        return Enumerable.Empty<TrackInfo>();

      return this.HasPerTrackBgmSource ? ReadWaveTracks(folder) : ReadFormatTracks(folder);
    }

    /// <summary>
    /// thbgm.fmt: records of 52 bytes (name, offset, checksum, intro size, intro + loop size,
    /// WAVEFORMATEX, padding), ended by a record with an empty name.
    /// </summary>
    private IEnumerable<TrackInfo> ReadFormatTracks(string folder)
    {
      var formatPath = Path.Combine(folder, FormatFileName);
      var result = new List<TrackInfo>();

      if (!File.Exists(formatPath))
        return result;

      using (var reader = new BinaryReader(File.OpenRead(formatPath))) {
        while (reader.BaseStream.Length - reader.BaseStream.Position >= FormatRecordSize) {
          var name = ReadName(reader);

          if (name.Length == 0)
            break;

          var offset = reader.ReadUInt32();
          reader.ReadUInt32(); // checksum
          var intro = reader.ReadUInt32();
          var total = reader.ReadUInt32();
          reader.ReadUInt16(); // format tag
          var channels = reader.ReadUInt16();
          var samplesPerSecond = reader.ReadUInt32();
          reader.ReadUInt32(); // average bytes per second
          reader.ReadUInt16(); // block align
          var bitsPerSample = reader.ReadUInt16();
          reader.ReadBytes(2 + 2); // cbSize, padding

          result.Add(new TrackInfo(this, result.Count + 1, Path.GetFileNameWithoutExtension(name), null, offset,
                                   intro, total - intro,
                                   new BgmStreamFormat((int)samplesPerSecond, channels, bitsPerSample)));
        }
      }

      return result;
    }

    /// <summary>
    /// id_NN.pos beside each id_NN.wav: loop start and loop end in frames. The WAV's 44-byte
    /// header gives the format.
    /// </summary>
    private IEnumerable<TrackInfo> ReadWaveTracks(string folder)
    {
      var result = new List<TrackInfo>();
      var positionFiles = Directory.GetFiles(folder, this.id + "_*.pos");

      Array.Sort(positionFiles, StringComparer.OrdinalIgnoreCase);

      foreach (var positionFile in positionFiles) {
        var waveFileName = Path.GetFileNameWithoutExtension(positionFile) + ".wav";
        var wavePath = Path.Combine(folder, waveFileName);

        if (!File.Exists(wavePath))
          continue;

        uint loopStart, loopEnd;

        using (var reader = new BinaryReader(File.OpenRead(positionFile))) {
          loopStart = reader.ReadUInt32();
          loopEnd = reader.ReadUInt32();
        }

        BgmStreamFormat format;

        using (var reader = new BinaryReader(File.OpenRead(wavePath))) {
          reader.BaseStream.Position = 22;
          var channels = reader.ReadUInt16();
          var samplesPerSecond = reader.ReadUInt32();
          reader.ReadUInt32(); // average bytes per second
          reader.ReadUInt16(); // block align
          var bitsPerSample = reader.ReadUInt16();

          format = new BgmStreamFormat((int)samplesPerSecond, channels, bitsPerSample);
        }

        result.Add(new TrackInfo(this, result.Count + 1, Path.GetFileNameWithoutExtension(waveFileName), waveFileName,
                                 WaveDataOffset, (long)loopStart * format.BlockAlign,
                                 (long)(loopEnd - loopStart) * format.BlockAlign, format));
      }

      return result;
    }
  }
}
