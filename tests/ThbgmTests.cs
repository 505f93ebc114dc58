/*
 * Tests the BGM format layer: matching a path to a product, the track tables each product reads,
 * and the looping BgmStream built from a track. Each test calls FindMatchedProduct before it reads
 * a product's Tracks or source path, and the tests then check those values for that path.
 * Th07Track keeps that order, so WindowsTests also uses it to get a Th07 track and its
 * StreamFormat.
 */
using System;
using System.IO;
using System.Linq;
using Selraren.Formats.Thbgm;
using Xunit;

namespace Selraren.Tests {
  public class ThbgmTests {
    private static readonly ProductInfo[] products = ProductInfo.Products.ToArray();

    /// <summary>
    /// Matches the Th07Dat file and discards the result, then returns the track at a zero-based
    /// index.
    /// </summary>
    internal static TrackInfo Th07Track(int index)
    {
      ProductInfo.FindMatchedProduct(StandIn.Th07Dat, products);
      return ProductInfo.Th07.Tracks.ElementAt(index);
    }

    [Fact]
    public void ThbgmDatGameReadsItsTrackTableFromThbgmFmt()
    {
      Assert.Same(ProductInfo.Th07, ProductInfo.FindMatchedProduct(StandIn.Th07Dat, products));
      Assert.Equal(StandIn.Th07Dat, ProductInfo.Th07.InstalledOrDefaultBgmSourcePath);

      var tracks = ProductInfo.Th07.Tracks.ToArray();

      Assert.Equal(new[] {1, 2, 3}, tracks.Select(t => t.TrackNumber));
      Assert.Equal(new[] {"th07_01", "th07_02", "th07_03"}, tracks.Select(t => t.Title));
      // Tracks lie back to back after 16 bytes. Each spans 529200 bytes, the 176400-byte intro
      // plus the 352800-byte loop, so the second track starts at 16 + 529200 = 529216.
      Assert.Equal(new long[] {16, 16 + 529200, 16 + 2 * 529200}, tracks.Select(t => t.Offset));
      Assert.All(tracks, t => {
        // At 176400 bytes per second, each track has a 1 s intro and a 2 s loop.
        Assert.Equal(176400, t.IntroLength);
        Assert.Equal(352800, t.RepeatLength);
        Assert.Equal(176400, t.StreamFormat.BytesPerSecond);
        Assert.Same(ProductInfo.Th07, t.ProductInfo);
      });
    }

    [Fact]
    public void Th06ReadsAPosFileBesideEachWave()
    {
      Assert.Same(ProductInfo.Th06, ProductInfo.FindMatchedProduct(StandIn.Th06Wave(2), products));

      var tracks = ProductInfo.Th06.Tracks.ToArray();

      Assert.Equal(new[] {"th06_01", "th06_02", "th06_03"}, tracks.Select(t => t.Title));
      Assert.Equal(new[] {"th06_01.wav", "th06_02.wav", "th06_03.wav"}, tracks.Select(t => t.FileName));
      Assert.All(tracks, t => {
        // Every wave's data starts at offset 44, past its header, and BlockAlign gives 4 bytes per
        // sample frame.
        Assert.Equal(44, t.Offset);
        Assert.Equal(176400, t.IntroLength);
        Assert.Equal(352800, t.RepeatLength);
        Assert.Equal(4, t.StreamFormat.BlockAlign);
      });

      // The track's own WAV is opened beside the chosen one; its data starts after the header.
      using (var stream = tracks[2].GetStream<BgmStream>(StandIn.Th06Wave(2), 0)) {
        // With 0 repeats the length is only the intro, 176400 bytes. tracks[2] is read from
        // Th06Wave(3), even though the path passed in is Th06Wave(2).
        var intro = new byte[stream.Length];
        Assert.Equal(176400, stream.Read(intro, 0, intro.Length));
        Assert.Equal(File.ReadAllBytes(StandIn.Th06Wave(3)).Skip(44).Take(176400), intro);
      }
    }

    [Fact]
    public void FileOfNoGameMatchesNoProduct()
    {
      // A path belonging to no game gives null, and so does a Th06 wave checked against a list
      // holding only Th07.
      Assert.Null(ProductInfo.FindMatchedProduct(Path.Combine(StandIn.Root, "stubs", "make-games"), products));
      Assert.Null(ProductInfo.FindMatchedProduct(StandIn.Th06Wave(1), new[] {ProductInfo.Th07}));
    }

    [Fact]
    public void StreamGivesIntroThenLoopAgainAndSeeksIntoTheLoop()
    {
      var track = Th07Track(1);
      // data is the second track's whole 529200 bytes, and loop is the last 352800 of them.
      var data = File.ReadAllBytes(StandIn.Th07Dat).Skip((int)track.Offset).Take(529200).ToArray();
      var loop = data.Skip(176400).ToArray();

      using (var stream = track.GetStream<BgmStream>(2)) {
        // Length is the intro plus one loop per repeat: 176400 + 2 × 352800 = 882000.
        Assert.Equal(176400 + 2 * 352800, stream.Length);

        // The buffer is 100 bytes larger than Length, which shows that reading stops at the
        // stream's end.
        var all = new byte[stream.Length + 100];
        Assert.Equal(stream.Length, stream.Read(all, 0, all.Length));
        Assert.Equal(data.Concat(loop), all.Take((int)stream.Length));
        Assert.Equal(2, stream.RepeatedTimes);

        // This position is 1000 bytes into the second pass of the loop. RepeatedTimes then follows
        // the new position and drops back to 1.
        stream.Position = 176400 + 352800 + 1000;
        var part = new byte[400];
        Assert.Equal(400, stream.Read(part, 0, part.Length));
        Assert.Equal(loop.Skip(1000).Take(400), part);
        Assert.Equal(1, stream.RepeatedTimes);
      }
    }

    [Fact]
    public void RepeatPositionAndRepeatedTimesAgree()
    {
      var track = Th07Track(0);

      // CalculateRepeatPosition and CalculateRepeatedTimes invert each other for 0 to 4 repeats.
      for (var n = 0; n < 5; n++)
        Assert.Equal(n, track.CalculateRepeatedTimes(track.CalculateRepeatPosition(n)));

      // One repeat ends at the 1 s intro plus the 2 s loop, which is 3 s. One millisecond earlier
      // still counts as 0 repeats.
      Assert.Equal(TimeSpan.FromSeconds(3), track.CalculateRepeatPosition(1));
      Assert.Equal(0, track.CalculateRepeatedTimes(TimeSpan.FromSeconds(3) - TimeSpan.FromMilliseconds(1)));

      // With a repeat length of 0, no repeat is ever counted, even after an hour.
      var noLoop = new TrackInfo(null, 1, "x", null, 0, 176400, 0, track.StreamFormat);
      Assert.Equal(0, noLoop.CalculateRepeatedTimes(TimeSpan.FromHours(1)));
    }

    [Fact]
    public void MissingFileAndEmptyPathThrowWhatPlayerTellsApart()
    {
      ProductInfo.FindMatchedProduct(StandIn.Th06Wave(1), products);
      var track = ProductInfo.Th06.Tracks.First();

      // A missing file and an empty path raise different exception types, so the two failures can
      // be told apart.
      Assert.Throws<FileNotFoundException>(() => track.GetStream<BgmStream>(Path.Combine(StandIn.Root, "none", "x.wav"), 1));
      Assert.Throws<ArgumentException>(() => track.GetStream<BgmStream>(string.Empty, 1));
    }
  }
}
