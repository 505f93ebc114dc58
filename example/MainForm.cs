/*
 * Builds the example window and links its parts by events: a chosen product goes to the track
 * list, a new BGM source path goes to the player and relists the tracks when the file exists, a
 * selected row hands its track to the player, and the player's previous and next buttons move the
 * selection. EditCheckedTracks applies one dialog's settings to every ticked track.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Selraren.Formats.Thbgm;
using Selraren.Windows.Forms.ThbgmPlayer;

namespace ThbgmPlayerExample {
  /// <summary>
  /// The host: a game and its BGM source, its tracks, and the player of the selected track.
  /// </summary>
  public class MainForm : Form {
    public ProductSelector ProductSelector { get; private set; }
    public TrackListView TrackListView { get; private set; }
    public Player Player { get; private set; }

    public MainForm()
    {
      this.Text = "Thbgm player example";
      this.ClientSize = new System.Drawing.Size(900, 640);

      this.ProductSelector = new ProductSelector { Dock = DockStyle.Top };
      this.TrackListView = new TrackListView { Dock = DockStyle.Fill };
      this.Player = new Player { Dock = DockStyle.Bottom };

      var buttons = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
      var checkAll = new Button { Text = "Tick all", AutoSize = true };
      var uncheckAll = new Button { Text = "Untick all", AutoSize = true };
      var editChecked = new Button { Text = "Edit ticked tracks...", AutoSize = true };

      checkAll.Click += (sender, e) => this.TrackListView.CheckAll();
      uncheckAll.Click += (sender, e) => this.TrackListView.UncheckAll();
      editChecked.Click += (sender, e) => {
        using (var dialog = new CollectiveEffectEditDialog())
          EditCheckedTracks(dialog);
      };
      buttons.Controls.AddRange(new Control[] {checkAll, uncheckAll, editChecked});

      // Docking lays out the last added control first, so ProductSelector takes the top, the
      // buttons go below it and Player takes the bottom. The Fill list, added first, gets the
      // rest.
      this.Controls.Add(this.TrackListView);
      this.Controls.Add(this.Player);
      this.Controls.Add(buttons);
      this.Controls.Add(this.ProductSelector);

      this.ProductSelector.SelectedProductChanged += (sender, e) => {
        this.TrackListView.Product = this.ProductSelector.SelectedProduct;
      };
      this.ProductSelector.BgmSourcePathChanged += (sender, e) => {
        this.Player.BgmSourcePath = this.ProductSelector.BgmSourcePath;

        // The game's track table is read where it was found: once the selector has updated its
        // game, its tracks are listed again.
        if (File.Exists(this.ProductSelector.BgmSourcePath))
          BeginInvoke(new MethodInvoker(ListTracks));
      };
      this.TrackListView.SelectedIndexChanged += (sender, e) => {
        // A null SelectedTrack leaves the player's track as it was.
        if (this.TrackListView.SelectedTrack != null)
          this.Player.Track = this.TrackListView.SelectedTrack;
      };
      this.Player.PrevButtonClick += (sender, e) => SelectTrack(-1);
      this.Player.NextButtonClick += (sender, e) => SelectTrack(+1);

      // This is set after every handler is attached, so any changes it raises reach the list and
      // the player.
      this.ProductSelector.SetProducts(ProductInfo.Products.ToArray());
    }

    /// <summary>
    /// Shows the dialog; on OK its values are applied to every ticked track.
    /// </summary>
    public void EditCheckedTracks(CollectiveEffectEditDialog dialog)
    {
      if (dialog.ShowDialog(this) != DialogResult.OK)
        return;

      foreach (var track in this.TrackListView.Tracks.Where(t => t.Checked)) {
        // TimesToRepeat works from each track's own TrackInfo, so lengths can differ per track;
        // the other bases pass every ticked track the same values.
        switch (dialog.EffectLengthBasis) {
          case EffectLengthBasis.FadingStart:
            track.Effect.SetLength(dialog.FadingStart, dialog.FadingLength, dialog.TrailingSilenceLength);
            break;
          case EffectLengthBasis.TotalLength:
            track.Effect.SetTotalLength(dialog.TotalLength, dialog.FadingLength, dialog.TrailingSilenceLength);
            break;
          case EffectLengthBasis.TimesToRepeat:
            track.Effect.SetLength(track.TrackInfo, dialog.TimesToRepeat, dialog.FadingLength, dialog.FadingOffset, dialog.TrailingSilenceLength);
            break;
        }

        track.Effect.SetFadingCurve(dialog.FadingCurveType, dialog.FadingCurveCoefficient, true);
      }
    }

    private void ListTracks()
    {
      var product = this.ProductSelector.SelectedProduct;

      // Without a selected product nothing is listed.
      if (product != null)
        this.TrackListView.SetProductAndTracks(product, product.Tracks.Select(t => new Track(t)).ToList().AsReadOnly());
    }

    private void SelectTrack(int step)
    {
      var items = this.TrackListView.TrackItems;

      if (items.Count == 0)
        return;

      // This counts the rows before the first selected one, which is its index, or Count when none
      // is selected.
      var selected = items.TakeWhile(item => !item.Selected).Count();
      // With no selection the first row is picked whatever the step; otherwise index plus step is
      // clamped. With three rows, +1 from row 2 gives 3 and stays on 2, and -1 from row 0 stays on
      // 0.
      var index = (selected == items.Count) ? 0 : selected + step;
      var item = items[Math.Min(Math.Max(index, 0), items.Count - 1)];

      // Selecting a row that was not selected raises SelectedIndexChanged, which gives the player
      // this row's track.
      item.Selected = true;
      item.EnsureVisible();
    }
  }
}
