/*
 * Drives the player's WinForms controls directly: ProductSelector, TrackListView, EffectEditor and
 * CollectiveEffectEditDialog, along with the Effect lengths they edit. Tests that need layout or
 * focus first put the control on a shown Form, and Find reaches nested controls by their names.
 * Tracks come from ThbgmTests.Th07Track, which first matches the Th07 product, or from LongTrack,
 * which builds a track with a 30 s intro and a 60 s loop in the same stream format.
 * EditingTrackListView opens up protected input handlers so that a test can click cells and press
 * Enter as a user would.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Selraren.Formats.Thbgm;
using Selraren.Windows.Forms.ThbgmPlayer;
using Xunit;

namespace Selraren.Tests {
  public class WindowsTests {
    private static readonly ProductInfo[] products = ProductInfo.Products.ToArray();

    /// <summary>
    /// A track of a minute-long loop after a 30 s intro, in the stand-in's format.
    /// </summary>
    private static TrackInfo LongTrack()
    {
      var format = ThbgmTests.Th07Track(0).StreamFormat;
      // Lengths are byte counts at the format's 176400 bytes per second, which gives a 30 s intro
      // and a 60 s loop.
      return new TrackInfo(null, 1, "long", null, 0, 30 * 176400, 60 * 176400, format);
    }

    private static T Find<T>(Control parent, string name) where T : Control
    {
      // Searches all descendants. Single throws if the name is missing or appears more than once,
      // so a renamed control makes the test fail.
      return (T)parent.Controls.Find(name, true).Single();
    }

    /// <summary>
    /// Subclassed to reach TrackListView's protected mouse and command-key handlers.
    /// </summary>
    private class EditingTrackListView : TrackListView {
      /// <summary>
      /// Clicks a sub-item of the selected row, as the user does.
      /// </summary>
      public void ClickSubItem(int row, int column)
      {
        this.Items[row].Selected = true;
        // Bounds come from the laid-out list, so the list must be on a shown form. The click lands
        // 5 px inside the cell's left edge, at its vertical middle, so hit-testing picks that
        // cell.
        var bounds = this.Items[row].SubItems[column].Bounds;
        var args = new MouseEventArgs(MouseButtons.Left, 1, bounds.Left + 5, bounds.Top + bounds.Height / 2, 0);
        OnMouseDown(args);
        OnMouseUp(args);
      }

      public void PressEnter()
      {
        // ProcessCmdKey receives Enter as its key data; the message itself is left empty.
        var message = new Message();
        ProcessCmdKey(ref message, Keys.Enter);
      }
    }

    [Fact]
    public void ProductSelectorDetectsTheGameOfAPathAndLocksItsChoice()
    {
      using (var selector = new ProductSelector()) {
        selector.SetProducts(products);
        var dropDown = Find<ProductInfoDropDownList>(selector, "productInfoDropDownList");

        // A Th06 wave path selects Th06 and disables the drop-down. A path of no game enables it
        // again but keeps Th06 selected.
        selector.SetBgmSourcePath(StandIn.Th06Wave(1), true);
        Assert.Same(ProductInfo.Th06, selector.SelectedProduct);
        Assert.False(dropDown.Enabled);
        Assert.Equal(ProductInfo.Th06.Title, dropDown.Text);

        selector.SetBgmSourcePath(System.IO.Path.Combine(StandIn.Root, "README.md"), true);
        Assert.Same(ProductInfo.Th06, selector.SelectedProduct);
        Assert.True(dropDown.Enabled);
      }
    }

    [Fact]
    public void TrackListViewListsTracksAndSumsTheTickedOnes()
    {
      // Called only to match the Th07 product before the list reads its tracks.
      ThbgmTests.Th07Track(0);

      using (var form = new Form())
      using (var list = new EditingTrackListView { Dock = DockStyle.Fill }) {
        form.Controls.Add(list);
        // The form is shown so that the list has real cell bounds for ClickSubItem.
        form.Show();
        list.Product = ProductInfo.Th07;

        // The three tracks are followed by a summary row titled with the product.
        Assert.Equal(new[] {"th07_01", "th07_02", "th07_03", ProductInfo.Th07.Title}, list.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));
        var all = list.Items[3];
        Assert.Equal("1:00.000", all.SubItems[2].Text);

        list.UncheckAll();
        Assert.All(list.Tracks, t => Assert.False(t.Checked));
        // The summary row totals only ticked tracks, so it reads 0:00.000 once all are unticked.
        Assert.Equal("0:00.000", all.SubItems[2].Text);
        list.CheckAll();
        Assert.All(list.Tracks, t => Assert.True(t.Checked));
        // A new item built from a checked track shows as ticked.
        Assert.True(new TrackListViewItem(list.Tracks[0]).Checked);

        list.Tracks[0].Effect.FadingLength = TimeSpan.FromSeconds(4);
        // Once one track's fading length differs from the others', the summary cell reads
        // (various).
        Assert.Equal("(various)", all.SubItems[5].Text);

        // A copy's own edits make it dirty.
        var copy = list.Tracks[0].Clone();
        // ClearDirty resets the copy first, so IsDirty reflects only the edit made after cloning.
        copy.ClearDirty();
        copy.Effect.FadingLength = TimeSpan.FromSeconds(5);
        Assert.True(copy.IsDirty);

        // Clicking column 2 of row 1 opens a TimeSpanUpDown over that cell; Enter commits the
        // value and removes the editor.
        list.ClickSubItem(1, 2);
        var totalLength = list.Controls.OfType<TimeSpanUpDown>().Single();
        totalLength.Text = "0:00:30";
        list.PressEnter();
        Assert.Empty(list.Controls.OfType<TimeSpanUpDown>());
        Assert.Equal(TimeSpan.FromSeconds(30), list.Tracks[1].Effect.TotalLength);
        // A 30 s total moves FadingStart to 10 s, the total less the fading length.
        Assert.Equal(TimeSpan.FromSeconds(10), list.Tracks[1].Effect.FadingStart);
        Assert.Equal("0:30.000", list.Items[1].SubItems[2].Text);

        // Column 6 edits the curve type through a FadingCurveTypeDropDownList.
        list.ClickSubItem(2, 6);
        list.Controls.OfType<FadingCurveTypeDropDownList>().Single().SelectedItem = FadingCurveType.Exponential;
        list.PressEnter();
        Assert.Equal(FadingCurveType.Exponential, list.Tracks[2].Effect.FadingCurveType);
        Assert.Equal("Exponential", list.Items[2].SubItems[6].Text);
      }
    }

    [Fact]
    public void EffectEditorAndItsEffectFollowEachOther()
    {
      using (var form = new Form())
      using (var editor = new EffectEditor()) {
        form.Controls.Add(editor);
        form.Show();
        var effect = Effect.CreateDefault(LongTrack());
        editor.Effect = effect;
        var fadingStart = Find<TimeSpanUpDown>(editor, "timeSpanUpDownFadingStart");
        var fadingLength = Find<TimeSpanUpDown>(editor, "timeSpanUpDownFadingLength");

        // The default fade for LongTrack ends after two loops, at 30 + 2 × 60 = 150 s, so a 20 s
        // fade starts at 130 s.
        Assert.Equal(TimeSpan.FromSeconds(130), fadingStart.Value);
        // The binding works both ways: the control updates the effect, and the effect updates the
        // control and the total label, 7 s + 3 s = 0:00:10.000.
        fadingStart.Value = TimeSpan.FromSeconds(7);
        Assert.Equal(TimeSpan.FromSeconds(7), effect.FadingStart);

        effect.FadingLength = TimeSpan.FromSeconds(3);
        Assert.Equal(TimeSpan.FromSeconds(3), fadingLength.Value);
        Assert.Equal("0:00:10.000", Find<Label>(editor, "labelTotalLength").Text);

        // Typed into the field's text box, then left for another field, as with Tab.
        var typing = fadingStart.Controls.OfType<TextBox>().Single();
        typing.Focus();
        // Parsed only when focus leaves the box, which needs the shown form. 1:02:03.5 means 1 h 2
        // min 3.5 s.
        typing.Text = "1:02:03.5";
        fadingLength.Focus();
        Assert.Equal(new TimeSpan(0, 1, 2, 3, 500), effect.FadingStart);

        typing.Focus();
        // Text that cannot be parsed returns the field to its last value and leaves the effect
        // unchanged.
        typing.Text = "soon";
        fadingLength.Focus();
        Assert.Equal("1:02:03.500", fadingStart.Text);
        Assert.Equal(new TimeSpan(0, 1, 2, 3, 500), effect.FadingStart);

        // 50 lies beyond Linear's range: choosing Linear, then Exponential again, keeps it.
        var curve = Find<FadingCurveTypeDropDownList>(editor, "fadingCurveTypeDropDownList");
        curve.SelectedItem = FadingCurveType.Exponential;
        Find<NumericUpDown>(editor, "numericUpDownFadingCurveCoefficient").Value = 50;
        curve.SelectedItem = FadingCurveType.Linear;
        curve.SelectedItem = FadingCurveType.Exponential;
        Assert.Equal(50, effect.FadingCurveCoefficient);
      }
    }

    [Fact]
    public void CollectiveDialogSignsTheOffsetAndClampsTheCoefficient()
    {
      using (var dialog = new CollectiveEffectEditDialog()) {
        // The sign comes from fadingOffsetDropDownList: selecting index 0 makes the same 3 s read
        // back as −3 s.
        dialog.FadingOffset = TimeSpan.FromSeconds(3);
        Assert.Equal(TimeSpan.FromSeconds(3), dialog.FadingOffset);
        Find<ComboBox>(dialog, "fadingOffsetDropDownList").SelectedIndex = 0;
        Assert.Equal(TimeSpan.FromSeconds(-3), dialog.FadingOffset);

        // The coefficient is clamped to each curve's range: 500 becomes 100 for Exponential and
        // 0.5 becomes 1 for Logarithmic, while 0.35 stays as given for Trigonometrical.
        dialog.SetFadingCurveValues(FadingCurveType.Exponential, 500);
        Assert.Equal(FadingCurveType.Exponential, dialog.FadingCurveType);
        Assert.Equal(100, dialog.FadingCurveCoefficient);
        dialog.SetFadingCurveValues(FadingCurveType.Logarithmic, 0.5);
        Assert.Equal(1, dialog.FadingCurveCoefficient);
        dialog.SetFadingCurveValues(FadingCurveType.Trigonometrical, 0.35);
        Assert.Equal(0.35, dialog.FadingCurveCoefficient);
      }
    }

    [Fact]
    public void EffectLengthsFollowTheTrackRepeats()
    {
      var track = LongTrack();
      var effect = Effect.CreateDefault(track);

      // The default fade ends where the second repeat ends, 30 + 2 × 60 = 150 s, which is also
      // TotalLength. The Th07 track, whose second repeat ends at 5 s, gets a FadingStart of zero.
      Assert.Equal(track.CalculateRepeatPosition(2), effect.FadingStart + effect.FadingLength);
      Assert.Equal(TimeSpan.FromSeconds(150), effect.TotalLength);
      Assert.Equal(TimeSpan.Zero, Effect.CreateDefault(ThbgmTests.Th07Track(0)).FadingStart);

      // Three repeats end at 30 + 3 × 60 = 210 s, so the 20 s fade starts at 190 s.
      effect.SetTimesToRepeat(track, 3);
      Assert.Equal(TimeSpan.FromSeconds(190), effect.FadingStart);
      Assert.Equal(TimeSpan.FromSeconds(20), effect.FadingLength);

      effect.SetTotalLength(TimeSpan.FromSeconds(10), TimeSpan.FromSeconds(20), TimeSpan.FromSeconds(5));
      Assert.Equal(TimeSpan.Zero, effect.FadingStart);
      Assert.Equal(TimeSpan.FromSeconds(25), effect.TotalLength);

      // A time with four colon-separated parts is rejected.
      Assert.Throws<FormatException>(() => Effect.StringToTimeSpanConverter("1:02:03:04"));

      // Unlike CollectiveEffectEditDialog, this call keeps 500 as given.
      effect.SetFadingCurve(FadingCurveType.Exponential, 500, false);
      Assert.Equal(500, effect.FadingCurveCoefficient);
    }
  }
}
