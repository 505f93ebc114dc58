/*
 * Plays seeded noise through PcmStreamPlayer, whose device output NewPcmOut routes into a file,
 * and compares that file with what was sent. Play waits up to 15 s for playing to end and counts
 * PlayDone, while each test's callback stops, pauses, seeks or ends repeating during playback.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Selraren.Media;
using Xunit;

namespace Selraren.Tests {
  public class PcmStreamPlayerTests {
    /// <summary>
    /// 16-bit stereo at 44100 frames a second gives 4 bytes a frame and 176400 bytes a second.
    /// </summary>
    private static readonly WaveFormatEx format = new WaveFormatEx {
      FormatTag = 1, Channels = 2, SamplesPerSecond = 44100, AverageBytesPerSecond = 176400, BlockAlign = 4, BitsPerSample = 16,
    };

    private static byte[] Noise(int bytes)
    {
      var data = new byte[bytes];
      // Seeding by the length makes equal lengths give equal bytes.
      new Random(bytes).NextBytes(data);
      return data;
    }

    // The stand-in device takes about a second ahead into its pipe, so a stream that is stopped,
    // paused or sought while playing lasts two.
    private const int TwoSeconds = 352800;

    /// <summary>
    /// Plays data to the stand-in device; returns what reached PCM_OUT and how often PlayDone came.
    /// </summary>
    private static byte[] Play(byte[] data, Action<PcmStreamPlayer, MemoryStream> whilePlaying, out int playDone, int volume = 100, bool repeat = false)
    {
      var output = StandIn.NewPcmOut();
      var player = PcmStreamPlayer.Create();
      var done = 0;
      var ended = new ManualResetEvent(false);

      // The handler counts with Interlocked and sets the event, so a handler on any thread is
      // seen.
      player.PlayDone += (sender, e) => {
        Interlocked.Increment(ref done);
        ended.Set();
      };
      player.Volume = volume;

      var stream = new MemoryStream(data);
      player.PlayAsync(stream, format, repeat);
      Assert.True(player.Playing);

      if (whilePlaying != null)
        whilePlaying(player, stream);

      var waited = System.Diagnostics.Stopwatch.StartNew();
      while (player.Playing && waited.Elapsed < TimeSpan.FromSeconds(15))
        Thread.Sleep(20);
      Assert.False(player.Playing);
      // This gives PlayDone up to half a second after Playing turns false. The result is not
      // checked, so a test where none comes, as after Stop, still goes on.
      ended.WaitOne(TimeSpan.FromMilliseconds(500));
      player.Close();

      playDone = done;
      return File.ReadAllBytes(output);
    }

    [Fact]
    public void StreamReachesTheDeviceByteForByteAndRaisesPlayDoneOnce()
    {
      // 88200 bytes is half a second.
      var data = Noise(88200);
      int playDone;

      Assert.Equal(data, Play(data, null, out playDone));
      Assert.Equal(1, playDone);
    }

    [Fact]
    public void VolumeScalesEachSample()
    {
      var data = Noise(44100);
      var expected = new byte[data.Length];

      for (var i = 0; i < data.Length; i += 2) {
        // Each little-endian 16-bit sample is halved by integer division, which truncates toward
        // zero, so -3 becomes -1. The low byte is written first.
        var sample = BitConverter.ToInt16(data, i) * 50 / 100;
        expected[i] = (byte)sample;
        expected[i + 1] = (byte)(sample >> 8);
      }

      int playDone;
      Assert.Equal(expected, Play(data, null, out playDone, 50));
    }

    [Fact]
    public void StopRaisesNoPlayDone()
    {
      int playDone;
      var output = Play(Noise(TwoSeconds), (player, stream) => {
        Thread.Sleep(200);
        player.Stop();
        Assert.False(player.Playing);
      }, out playDone);

      Assert.Equal(0, playDone);
      // Stopping 200 ms into two seconds leaves the file shorter than the data.
      Assert.True(output.Length < TwoSeconds);
    }

    [Fact]
    public void PauseHoldsPositionAndResumeGoesOn()
    {
      var data = Noise(TwoSeconds);
      int playDone;
      var output = Play(data, (player, stream) => {
        Thread.Sleep(200);
        player.Pause();
        Thread.Sleep(100);
        var paused = player.Position;
        Thread.Sleep(300);
        Assert.True(player.Pausing);
        // While paused, Position holds still across 300 ms.
        Assert.Equal(paused, player.Position);
        Assert.True(TimeSpan.Zero < paused && paused < TimeSpan.FromSeconds(2));
        player.Resume();
        Assert.False(player.Pausing);
      }, out playDone);

      // After Resume the whole data arrives, none lost or repeated by the pause.
      Assert.Equal(data, output);
    }

    [Fact]
    public void SettingPositionWhilePlayingContinuesFromThere()
    {
      var data = Noise(TwoSeconds);
      int playDone;
      var output = Play(data, (player, stream) => {
        Thread.Sleep(100);
        player.Position = TimeSpan.FromSeconds(1.75);
      }, out playDone);

      // 1.75 s at 176400 bytes a second is byte 308700. The output is a played prefix of the data,
      // followed by the data from there.
      var tail = data.Skip(308700).ToArray();
      Assert.True(output.Length < data.Length);
      Assert.Equal(tail, output.Skip(output.Length - tail.Length));
      Assert.Equal(data.Take(output.Length - tail.Length), output.Take(output.Length - tail.Length));
    }

    [Fact]
    public void RepeatPlaysTheStreamAgain()
    {
      // 35280 bytes is 0.2 s, so at least two passes play before Repeat is turned off at 500 ms.
      // The output is then whole passes, each equal to the data.
      var data = Noise(35280);
      int playDone;
      var output = Play(data, (player, stream) => {
        Thread.Sleep(500);
        player.Repeat = false;
      }, out playDone, 100, true);

      Assert.True(2 * data.Length <= output.Length);
      Assert.Equal(0, output.Length % data.Length);
      for (var i = 0; i < output.Length; i += data.Length)
        Assert.Equal(data, output.Skip(i).Take(data.Length));
    }
  }
}
