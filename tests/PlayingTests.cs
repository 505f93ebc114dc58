/*
 * Checks that a track's stream keeps the source, fades it and ends in silence, and that Player
 * plays that stream with pause, resume and one PlayDone. It also checks that WaveFormView places
 * its handles, draws a waveform only with a BGM source, honours a cancelled seek and rejects too
 * large a zoom.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Selraren.Formats.Thbgm;
using Selraren.Windows.Forms.ThbgmPlayer;
using Xunit;

namespace Selraren.Tests {
  public class PlayingTests {
    private static Track ShortTrack()
    {
      var track = new Track(ThbgmTests.Th07Track(0));
      // The fade starts at 1 s and lasts 1 s, then 0.5 s of silence follows.
      track.Effect.SetLength(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(0.5));
      return track;
    }

    private static byte[] ReadAll(Stream stream)
    {
      using (var memory = new MemoryStream()) {
        stream.CopyTo(memory);
        return memory.ToArray();
      }
    }

    [Fact]
    public void FadeScalesTheSamplesThenSilenceEndsTheStream()
    {
      var track = ShortTrack();
      var source = ReadAll(track.TrackInfo.GetStream<BgmStream>(StandIn.Th07Dat, 1));
      byte[] faded;

      using (var stream = track.GetStream(StandIn.Th07Dat))
        faded = ReadAll(stream);

      // The offsets take a second as 176400 bytes: 441000 is 1 s before the fade, 1 s of fade and
      // 0.5 s of silence.
      Assert.Equal(441000, faded.Length);
      Assert.Equal(source.Take(176400), faded.Take(176400));

      // Three quarters into the fade the volume is a quarter.
      var threeQuarters = 176400 + 132300;
      Assert.Equal((short)(BitConverter.ToInt16(source, threeQuarters) / 4), BitConverter.ToInt16(faded, threeQuarters));

      // Steps four bytes at a time from that point to a clearly negative source sample, and checks
      // that scaling keeps its sign.
      var negative = Enumerable.Range(0, 1000).Select(i => threeQuarters + 4 * i).First(i => BitConverter.ToInt16(source, i) < -100);
      Assert.True(BitConverter.ToInt16(faded, negative) < 0);

      // From 2 s, the fade's end, every byte is zero.
      Assert.All(faded.Skip(352800), b => Assert.Equal(0, b));
    }

    [Fact]
    public void PlayerPlaysTheFadedTrackAndTellsItsEnd()
    {
      var track = ShortTrack();
      byte[] expected;

      using (var stream = track.GetStream(StandIn.Th07Dat))
        expected = ReadAll(stream);

      using (var form = new Form())
      using (var player = new Player()) {
        form.Controls.Add(player);
        form.Show();
        player.BgmSourcePath = StandIn.Th07Dat;
        player.Track = track;
        // At MaxVolume the played bytes are expected to equal the stream read above.
        player.Volume = Player.MaxVolume;
        var output = StandIn.NewPcmOut();
        var done = 0;
        player.PlayDone += (sender, e) => done++;

        player.Play();
        Assert.True(player.IsPlaying);
        player.Pause();
        Assert.True(player.IsPausing);
        player.Resume();
        Assert.False(player.IsPausing);

        // Pumps the form's messages until PlayDone has come once, for at most 15 s.
        Assert.True(StandIn.PumpUntil(() => done == 1));
        Assert.False(player.IsPlaying);
        Assert.Equal(expected, File.ReadAllBytes(output));

        player.Play();
        player.Stop();
        Assert.False(player.IsPlaying);
        // Half a second of messages with no new PlayDone shows that Stop raises none.
        StandIn.PumpUntil(() => false, 0.5);
        Assert.Equal(1, done);
      }
    }

    /// <summary>
    /// Exposes the protected OnSeekBarMoved so the test can raise SeekBarMoved itself.
    /// </summary>
    private class SeekingWaveFormView : WaveFormView {
      public void MoveSeekBar(TimeSpan position)
      {
        OnSeekBarMoved(new SeekBarMovedEventArgs(position));
      }
    }

    private static Bitmap Draw(Control control)
    {
      // Renders the control into a new bitmap of its size, so pixels can be compared.
      var bitmap = new Bitmap(control.Width, control.Height);
      control.DrawToBitmap(bitmap, new Rectangle(Point.Empty, control.Size));
      return bitmap;
    }

    [Fact]
    public void WaveFormViewReadsAndDrawsTheTrack()
    {
      using (var form = new Form { ClientSize = new Size(640, 220) })
      using (var withSource = new SeekingWaveFormView { Dock = DockStyle.Top, Height = 100 })
      using (var withoutSource = new WaveFormView { Dock = DockStyle.Bottom, Height = 100 }) {
        form.Controls.Add(withSource);
        form.Controls.Add(withoutSource);
        form.Show();

        // At the default zoom a second is two pixels: the 1 s fade start's 9 px handle is at 16 + 2 - 4.
        withoutSource.Track = ShortTrack();
        Assert.Equal(14, withoutSource.Controls.Cast<Control>().Where(c => c.Size == new Size(9, 9)).Min(c => c.Left));

        withSource.ZoomScale = WaveFormView.ZoomScaleMax;
        withoutSource.ZoomScale = WaveFormView.ZoomScaleMax;
        withSource.BgmSourcePath = StandIn.Th07Dat;
        withSource.Track = ShortTrack();
        withoutSource.Track = ShortTrack();

        // Only the view with a source draws a waveform over the effect, a few pixels above the middle.
        Assert.True(StandIn.PumpUntil(() => {
          using (Bitmap a = Draw(withSource), b = Draw(withoutSource))
            return Enumerable.Range(20, 40).Any(x => a.GetPixel(x, 46) != b.GetPixel(x, 46));
        }));

        // Full level until 17 s, then silence: at 32 px/s the waveform reaches x = 16 + 544.
        foreach (var view in new[] {withSource, withoutSource}) {
          var track = new Track(ThbgmTests.Th07Track(0));
          track.Effect.SetLength(TimeSpan.FromSeconds(16), TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
          track.Effect.SetFadingCurve(FadingCurveType.None, false);
          view.Track = track;
        }
        // x 553 to 557 lie just left of 560, so the waveform must reach the end of its full level.
        Assert.True(StandIn.PumpUntil(() => {
          using (Bitmap a = Draw(withSource), b = Draw(withoutSource))
            return Enumerable.Range(553, 5).All(x => a.GetPixel(x, 46) != b.GetPixel(x, 46));
        }));

        withSource.SeekBarMoved += (sender, e) => e.Cancel = true;
        withSource.MoveSeekBar(TimeSpan.FromSeconds(1));
        // The cancelling handler keeps the seek bar at zero.
        Assert.Equal(TimeSpan.Zero, withSource.SeekBarPosition);

        // A zoom one past ZoomScaleMax throws.
        Assert.Throws<ArgumentOutOfRangeException>(() => withSource.ZoomScale = WaveFormView.ZoomScaleMax + 1);
      }
    }
  }
}
