/*
 * Drives MainForm end to end: taking in a BGM source lists its tracks, and the dialog's values
 * reach only the ticked ones.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Selraren.Windows.Forms.ThbgmPlayer;
using ThbgmPlayerExample;
using Xunit;

namespace Selraren.Tests {
  public class ExampleTests {
    [Fact]
    public void TakingInAGameListsItsTracksAndTheDialogEditsTheTickedOnes()
    {
      using (var form = new MainForm()) {
        form.Show();
        form.ProductSelector.SetBgmSourcePath(StandIn.Th07Dat, true);
        // Pumping messages for 0.3 s lets the ListTracks call that the path change posted run.
        StandIn.PumpUntil(() => false, 0.3);

        var tracks = form.TrackListView.Tracks;
        Assert.Equal(new[] {"th07_01", "th07_02", "th07_03"}, tracks.Select(t => t.TrackInfo.Title));
        Assert.Equal(StandIn.Th07Dat, form.Player.BgmSourcePath);

        // Unticks the second row; the other two stay ticked, as the edits they get show.
        form.TrackListView.TrackItems[1].Checked = false;

        using (var dialog = new CollectiveEffectEditDialog()) {
          dialog.EffectLengthBasis = EffectLengthBasis.TotalLength;
          dialog.TotalLength = TimeSpan.FromSeconds(12);
          dialog.FadingLength = TimeSpan.FromSeconds(4);
          dialog.TrailingSilenceLength = TimeSpan.FromSeconds(1);
          dialog.SetFadingCurveValues(FadingCurveType.Exponential, 10);
          // Setting DialogResult once the dialog shows closes it at once, so ShowDialog returns OK
          // with no user.
          dialog.Shown += (sender, e) => dialog.DialogResult = DialogResult.OK;

          form.EditCheckedTracks(dialog);
        }

        foreach (var track in new[] {tracks[0], tracks[2]}) {
          // Fade start is total minus fade minus silence: 12 - 4 - 1 = 7 s.
          Assert.Equal(TimeSpan.FromSeconds(7), track.Effect.FadingStart);
          Assert.Equal(TimeSpan.FromSeconds(12), track.Effect.TotalLength);
          Assert.Equal(FadingCurveType.Exponential, track.Effect.FadingCurveType);
          Assert.Equal(10, track.Effect.FadingCurveCoefficient);
        }
        // The unticked track keeps its defaults.
        Assert.Equal(FadingCurveType.Linear, tracks[1].Effect.FadingCurveType);
        Assert.Equal(TimeSpan.FromSeconds(20), tracks[1].Effect.TotalLength);
      }
    }
  }
}
