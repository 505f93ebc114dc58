/*
 * Shows a product's tracks as checkable, editable rows, with one extra summary row appended after
 * them. Assigning Product first raises a cancelable ProductChanging. It then wraps each of the
 * product's TrackInfo entries in a new Track, rebuilds the rows, checks every row through the
 * summary row and raises ProductChanged. The itemsUpdating flag is shared by the rebuild, CheckAll
 * and OnItemChecked. While it is set, check changes are only copied into the tracks; they are not
 * marked dirty and do not spread from the summary row. Cell editors write edited values back into
 * each track's Effect, whose change events let the rows refresh themselves and the summary row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using Selraren.Formats.Thbgm;

namespace Selraren.Windows.Forms.ThbgmPlayer {
  public class TrackListView<TTrackListViewItem> : EditableListView, ITrackListView where TTrackListViewItem: TrackListViewItem, new () {
    /// <summary>
    /// Current product; null means no tracks are shown.
    /// </summary>
    private ProductInfo product;
    /// <summary>
    /// Set while rows are rebuilt or the summary row is toggled internally. OnItemChecked then only
    /// copies check states into tracks, and skips marking them dirty and spreading from the summary
    /// row.
    /// </summary>
    private bool itemsUpdating = false;

    /// <summary>
    /// One shared, read-only empty collection used whenever there is no product, so Tracks starts
    /// out empty rather than null.
    /// </summary>
    private static readonly ReadOnlyCollection<Track> emptyTrackCollection = Array.AsReadOnly (EmptyArray<Track>.Instance);
    private ReadOnlyCollection<Track> tracks = emptyTrackCollection;
    /// <summary>
    /// Track rows in display order, kept apart from Items because Items also holds the summary row.
    /// </summary>
    private readonly List<TTrackListViewItem> trackItems = new List<TTrackListViewItem> ();
    /// <summary>
    /// Summary row, created once in the constructor, reused across every rebuild and always added
    /// after the track rows.
    /// </summary>
    private ListViewItem allTracksItem;

    public event CancelEventHandler ProductChanging;
    public event EventHandler ProductChanged;

    public ProductInfo Product {
      get { return product; }
      set {
        // Assigning the current value does nothing and raises neither event.
        if (product == value)
          return;

        var e = new CancelEventArgs ();

        OnProductChanging (e);

        // A handler that cancels leaves the old product and the old rows in place.
        if (e.Cancel)
          return;

        product = value;

        // The rows are rebuilt from the new product before ProductChanged is raised.
        OnProductChanged ();
      }
    }

    public Track SelectedTrack
    {
      get {
        // MultiSelect is off, so at most one row is selected, and OnItemSelectionChanged deselects
        // the summary row, so the selected item is a track row.
        if (0 < SelectedItems.Count)
          return (SelectedItems[0] as TrackListViewItem).Track;
        else
          return null;
      }
    }

    public ReadOnlyCollection<Track> Tracks {
      get { return tracks; }
    }

    public ReadOnlyCollection<TTrackListViewItem> TrackItems {
      // A read-only wrapper over the live list, so it reflects later rebuilds.
      get { return trackItems.AsReadOnly (); }
    }

    protected ListViewItem AllTracksItem {
      get { return allTracksItem; }
    }

    public TrackListView ()
    {
      CheckBoxes = true;
      View = View.Details;
      HeaderStyle = ColumnHeaderStyle.Nonclickable;
      MultiSelect = false;
      FullRowSelect = true;
      HideSelection = false;

      // The first string is the name the switch statements in this class and in TrackListViewItem
      // compare against.
      Columns.Add (new TrackListViewColumnHeader ("TrackNumber", Texts.GetText ("TrackNumber"), 45));
      Columns.Add (new TrackListViewColumnHeader ("Title", Texts.GetText ("Title"), 260));
      Columns.Add (new TrackListViewColumnHeader ("TotalLength", Texts.GetText ("TotalLength"), 100));
      Columns.Add (new TrackListViewColumnHeader ("RepeatedTimes", Texts.GetText ("RepeatedTimes"), 70));
      Columns.Add (new TrackListViewColumnHeader ("FadingStart", Texts.GetText ("FadingStart"), 100));
      Columns.Add (new TrackListViewColumnHeader ("FadingLength", Texts.GetText ("FadingLength"), 140));
      Columns.Add (new TrackListViewColumnHeader ("FadingCurveType", Texts.GetText ("FadingCurveType"), 120));
      Columns.Add (new TrackListViewColumnHeader ("FadingCurveCoefficient", Texts.GetText ("FadingCurveCoefficient"), 45));
      Columns.Add (new TrackListViewColumnHeader ("TrailingSilenceLength", Texts.GetText ("TrailingSilenceLength"), 100));

      allTracksItem = new ListViewItem ();
    }

    /// <summary>
    /// Sizes the summary row to one cell per column and refills each cell from
    /// GetAllTracksSubItemText. It is called after rebuilds, after a track row's check changes, and
    /// by track rows when an effect property changes.
    /// </summary>
    public virtual void UpdateAllTracksItemSubItems ()
    {
      // resize
      if (allTracksItem.SubItems.Count != Columns.Count) {
        allTracksItem.SubItems.Clear ();
        for (int i = 0; i < Columns.Count; i++)
          allTracksItem.SubItems.Add (string.Empty);
      }

      for (int i = 0; i < Columns.Count; i++)
        allTracksItem.SubItems[i].Text = GetAllTracksSubItemText (Columns[i] as TrackListViewColumnHeader);
    }

    /// <summary>
    /// Builds one summary cell. The label, the product title and the summed length of checked
    /// tracks come first; every other column shows the value all tracks share, or the
    /// MultipleValues text when they differ.
    /// </summary>
    protected virtual string GetAllTracksSubItemText (TrackListViewColumnHeader header)
    {
      switch (header.BindingValueName) {
        case "TrackNumber":
          return Texts.GetText ("AllTracks");

        case "Title":
          return product == null ? string.Empty : product.Title;

        case "IsDirty":
          return string.Empty;

        // Only checked tracks count: checked tracks of 1:30.000 and 2:00.000 plus an unchecked
        // 3:00.000 give 3:30.000.
        case "TotalLength": {
          var length = TimeSpan.Zero;

          foreach (var item in trackItems) {
            if (item.Track == null || item.Track.Checked == false)
              continue;
            else
              length += item.Track.Effect.TotalLength;
          }

          return TrackListViewItem.ConvertTimeSpanToString (length);
        }
      }

      // With no tracks, the per-track columns stay blank.
      if (trackItems.Count == 0)
        return string.Empty;

      // otherwise, multi tracks found

      var firstTrack = trackItems[0].Track;

      // The first track's values are the reference each TrueForAll compares against. Unlike
      // TotalLength, unchecked tracks take part in these comparisons.
      if (firstTrack == null)
        return string.Empty;

      switch (header.BindingValueName) {
        case "RepeatedTimes": {
          // The count is computed per track from its own TrackInfo and its own total length, and
          // the counts are compared.
          var repeatedTimes = firstTrack.TrackInfo.CalculateRepeatedTimes (firstTrack.Effect.TotalLength);

          if (trackItems.TrueForAll (delegate (TTrackListViewItem item) { return repeatedTimes == item.Track.TrackInfo.CalculateRepeatedTimes (item.Track.Effect.TotalLength); }))
            return repeatedTimes.ToString ();

          // Leaving the switch means the tracks disagree, so the MultipleValues text below is
          // returned.
          break;
        }

        case "FadingStart":
          if (trackItems.TrueForAll (delegate (TTrackListViewItem item) { return firstTrack.Effect.FadingStart == item.Track.Effect.FadingStart; }))
            return TrackListViewItem.ConvertTimeSpanToString (firstTrack.Effect.FadingStart);
          else
            break;

        case "FadingLength":
          if (trackItems.TrueForAll (delegate (TTrackListViewItem item) { return firstTrack.Effect.FadingLength == item.Track.Effect.FadingLength; }))
            return TrackListViewItem.ConvertTimeSpanToString (firstTrack.Effect.FadingLength);
          else
            break;

        case "FadingCurveType":
          if (trackItems.TrueForAll (delegate (TTrackListViewItem item) { return firstTrack.Effect.FadingCurveType == item.Track.Effect.FadingCurveType; }))
            return Texts.GetText (firstTrack.Effect.FadingCurveType);
          else
            break;

        case "FadingCurveCoefficient":
          if (trackItems.TrueForAll (delegate (TTrackListViewItem item) { return firstTrack.Effect.FadingCurveCoefficient == item.Track.Effect.FadingCurveCoefficient; }))
            return firstTrack.Effect.FadingCurveCoefficient.ToString ("F2");
          else
            break;

        case "TrailingSilenceLength":
          if (trackItems.TrueForAll (delegate (TTrackListViewItem item) { return firstTrack.Effect.TrailingSilenceLength == item.Track.Effect.TrailingSilenceLength; }))
            return TrackListViewItem.ConvertTimeSpanToString (firstTrack.Effect.TrailingSilenceLength);
          else
            break;

        // Column names with no case here stay blank.
        default:
          return string.Empty;
      }

      return Texts.GetText ("MultipleValues");
    }

    /// <summary>
    /// Replaces the rows with tracks given by the caller instead of ones built from product.Tracks.
    /// ProductChanging is not raised, and ProductChanged is raised only when the product differs,
    /// although the rows are rebuilt either way.
    /// </summary>
    public void SetProductAndTracks (ProductInfo product, ReadOnlyCollection<Track> tracks)
    {
      SetTracks (tracks);

      if (this.product != product) {
        this.product = product;
        OnProductChanged (EventArgs.Empty);
      }
    }

    public void CheckAll ()
    {
      CheckAll (true);
    }

    public void UncheckAll ()
    {
      CheckAll (false);
    }

    private void CheckAll (bool check)
    {
      // The first toggle runs with itemsUpdating set, so it does not spread to the track rows. It
      // guarantees that the second assignment is a real change of value, which then reaches every
      // track row through OnItemChecked.
      itemsUpdating = true;
      allTracksItem.Checked = !check; // superstitiously force Changed event is called
      itemsUpdating = false;
      allTracksItem.Checked = check;
    }

    /// <summary>
    /// Rebuilds all rows with itemsUpdating set, so the check states copied from tracks are not
    /// marked dirty. The collection is enumerated, so it must not be null.
    /// </summary>
    private void SetTracks (ReadOnlyCollection<Track> tracks)
    {
      this.tracks = tracks;

      itemsUpdating = true;
      BeginUpdate ();

      trackItems.Clear ();
      Items.Clear ();

      foreach (var track in tracks) {
        var item = new TTrackListViewItem ();

        trackItems.Add (item);

        // The row is added to the list before Track is assigned, because the Track setter fills
        // cells only when the row already belongs to a ListView whose Columns it can read.
        Items.Add (item);

        item.Track = track;
        // With itemsUpdating set, OnItemChecked copies this back into the track without calling
        // SetDirty.
        item.Checked = track.Checked;
      }

      // Added last so it stays below the track rows; its cells are computed once every track row
      // exists.
      Items.Add (allTracksItem);
      UpdateAllTracksItemSubItems ();

      EndUpdate ();
      itemsUpdating = false;
    }

    /// <summary>
    /// A check on the summary row spreads to every track row. A check on a track row is copied into
    /// its track and, outside rebuilds, marks the track dirty and refreshes the summary total.
    /// </summary>
    protected override void OnItemChecked (ItemCheckedEventArgs e)
    {
      if (e.Item == allTracksItem) {
        if (!itemsUpdating) {
          // Each assignment re-enters this method for that track row with itemsUpdating clear, so
          // each changed track is marked dirty and the summary is refreshed once per row.
          foreach (var item in trackItems)
            item.Checked = allTracksItem.Checked;
        }
      }
      else {
        var item = e.Item as TTrackListViewItem;

        if (item.Track != null) {
          // Copied even during rebuilds, so Track.Checked always follows the row.
          item.Track.Checked = item.Checked;

          if (!itemsUpdating) {
            item.Track.SetDirty ();
            UpdateAllTracksItemSubItems ();
          }
        }
      }

      base.OnItemChecked (e);
    }

    protected override void OnItemSelectionChanged (ListViewItemSelectionChangedEventArgs e)
    {
      // Keeps the summary row from staying selected, which SelectedTrack relies on.
      if (e.Item == allTracksItem && e.IsSelected)
        e.Item.Selected = false;

      base.OnItemSelectionChanged (e);
    }

    /// <summary>
    /// Every call wraps each TrackInfo in a new Track, so edits held by the previous Track objects
    /// are not carried over.
    /// </summary>
    private void OnProductChanged ()
    {
      if (product == null)
        SetTracks (emptyTrackCollection);
      else
        SetTracks (product.Tracks.Select<TrackInfo, Track> (delegate (TrackInfo trackInfo) { return new Track (trackInfo); }).ToList ().AsReadOnly ());

      // Checks the summary row, which spreads to the track rows through OnItemChecked.
      allTracksItem.Checked = true;

      OnProductChanged (EventArgs.Empty);
    }

    protected virtual void OnProductChanging (CancelEventArgs e)
    {
      if (ProductChanging != null)
        ProductChanging (this, e);
    }

    protected virtual void OnProductChanged (EventArgs e)
    {
      if (ProductChanged != null)
        ProductChanged (this, e);
    }

    #region "sub item editor"
    /// <summary>
    /// Finds the column by the sub-item's position in its row, which lines up with Columns because
    /// rows size their cells to the column count.
    /// </summary>
    protected override ListViewSubItemEditorBase CreateSubItemEditor (ListViewItem item, ListViewItem.ListViewSubItem subItem)
    {
      return CreateSubItemEditor (item as TrackListViewItem, Columns[item.SubItems.IndexOf (subItem)] as TrackListViewColumnHeader, subItem);
    }

    /// <summary>
    /// Returns an editor for one cell, primed with the track's current value. Its callback,
    /// attached to both EditEntered and EditLeave, writes the control's value into the track's
    /// Effect. Columns with no case, such as TrackNumber and Title, get null.
    /// </summary>
    protected virtual ListViewSubItemEditorBase CreateSubItemEditor (TrackListViewItem item, TrackListViewColumnHeader header, ListViewItem.ListViewSubItem subItem)
    {
      var track = item.Track;

      switch (header.BindingValueName) {
        case "TotalLength": {
          var timeSpanUpDownEditor = new TimeSpanUpDownListViewSubItemEditor (
            item,
            subItem,
            delegate (object sender, EventArgs e) {
              // The callback reads the track through the sender editor's row rather than through
              // the captured variable.
              var timeSpanUpDown = (sender as TimeSpanUpDownListViewSubItemEditor).EditControl;
              var sTrack = (sender as TimeSpanUpDownListViewSubItemEditor).Track;

              // Only the total length changes; the current fading length and trailing silence
              // length are passed back unchanged.
              sTrack.Effect.SetTotalLength (timeSpanUpDown.Value, sTrack.Effect.FadingLength, sTrack.Effect.TrailingSilenceLength);
            }
          );

          timeSpanUpDownEditor.EditControl.Value = track.Effect.TotalLength;
          SetEditControlDefaults (header.BindingValueName, timeSpanUpDownEditor.EditControl);

          return  timeSpanUpDownEditor;
        }
        case "RepeatedTimes": {
          var numericUpDownEditor = new NumericUpDownListViewSubItemEditor (
            item,
            subItem,
            delegate (object sender, EventArgs e) {
              var numericUpDown = (sender as NumericUpDownListViewSubItemEditor).EditControl;
              var sTrack = (sender as NumericUpDownListViewSubItemEditor).Track;

              // The decimal is cast to int; with a step of 1 and no decimal places set, it is a
              // whole count from 0 to 100.
              sTrack.Effect.SetTimesToRepeat (sTrack.TrackInfo, (int) numericUpDown.Value);
            }
          );

          numericUpDownEditor.EditControl.Value = track.TrackInfo.CalculateRepeatedTimes (track.Effect.TotalLength);
          numericUpDownEditor.EditControl.Increment = 1.0m;
          numericUpDownEditor.EditControl.Minimum = 0.0m;
          numericUpDownEditor.EditControl.Maximum = 100.0m;

          return numericUpDownEditor;
        }

        case "FadingStart": {
          var timeSpanUpDownEditor = new TimeSpanUpDownListViewSubItemEditor (
            item,
            subItem,
            delegate (object sender, EventArgs e) {
              var timeSpanUpDown = (sender as TimeSpanUpDownListViewSubItemEditor).EditControl;
              var sTrack = (sender as TimeSpanUpDownListViewSubItemEditor).Track;

              sTrack.Effect.FadingStart = timeSpanUpDown.Value;
            }
          );

          timeSpanUpDownEditor.EditControl.Value = track.Effect.FadingStart;
          SetEditControlDefaults (header.BindingValueName, timeSpanUpDownEditor.EditControl);

          return timeSpanUpDownEditor;
        }
        case "FadingLength": {
          var timeSpanUpDownEditor = new TimeSpanUpDownListViewSubItemEditor (
            item,
            subItem,
            delegate (object sender, EventArgs e) {
              var timeSpanUpDown = (sender as TimeSpanUpDownListViewSubItemEditor).EditControl;
              var sTrack = (sender as TimeSpanUpDownListViewSubItemEditor).Track;
              
              sTrack.Effect.FadingLength = timeSpanUpDown.Value;
            }
          );

          timeSpanUpDownEditor.EditControl.Value = track.Effect.FadingLength;
          SetEditControlDefaults (header.BindingValueName, timeSpanUpDownEditor.EditControl);

          return  timeSpanUpDownEditor;
        }
        case "FadingCurveType": {
          var dropDownListEditor = new FadingCurveTypeListViewSubItemEditor (
            item,
            subItem,
            delegate (object sender, EventArgs e) {
              var fadingCurveTypeDropDownList = (sender as FadingCurveTypeListViewSubItemEditor).EditControl;
              var sTrack = (sender as FadingCurveTypeListViewSubItemEditor).Track;
              
              sTrack.Effect.SetFadingCurve (fadingCurveTypeDropDownList.SelectedItem, true);
            }
          );

          dropDownListEditor.EditControl.SelectedItem = track.Effect.FadingCurveType;

          return dropDownListEditor;
        }

        case "FadingCurveCoefficient": {
          // A coefficient editor is only offered for the three curve types whose cell shows a
          // number. For the rest, which show '-', null is returned.
          switch (track.Effect.FadingCurveType) {
            case FadingCurveType.Exponential:
            case FadingCurveType.Logarithmic:
            case FadingCurveType.Trigonometrical: {
              var numericUpDownEditor = new NumericUpDownListViewSubItemEditor (
                item,
                subItem,
                delegate (object sender, EventArgs e) {
                  var numericUpDown = (sender as NumericUpDownListViewSubItemEditor).EditControl;
                  var sTrack = (sender as NumericUpDownListViewSubItemEditor).Track;
                  
                  sTrack.Effect.SetFadingCurve ((double) numericUpDown.Value, true);
                }
              );

              numericUpDownEditor.EditControl.Value = (decimal) track.Effect.FadingCurveCoefficient;
              // Step, minimum and maximum come from Effect's per-curve-type tables, and the two
              // decimal places match the F2 text in the cell.
              numericUpDownEditor.EditControl.Increment = Effect.FadingCurveCoefficientUIIncrementValue[track.Effect.FadingCurveType];
              numericUpDownEditor.EditControl.Minimum = Effect.FadingCurveCoefficientUIMinValue[track.Effect.FadingCurveType];
              numericUpDownEditor.EditControl.Maximum = Effect.FadingCurveCoefficientUIMaxValue[track.Effect.FadingCurveType];
              numericUpDownEditor.EditControl.DecimalPlaces = 2;

              return numericUpDownEditor;
            }

            default:
              return null;
          }
        }

        case "TrailingSilenceLength": {
          var timeSpanUpDownEditor = new TimeSpanUpDownListViewSubItemEditor (
            item,
            subItem,
            delegate (object sender, EventArgs e) {
              var timeSpanUpDown = (sender as TimeSpanUpDownListViewSubItemEditor).EditControl;
              var sTrack = (sender as TimeSpanUpDownListViewSubItemEditor).Track;
              
              sTrack.Effect.TrailingSilenceLength = timeSpanUpDown.Value;
            }
          );

          timeSpanUpDownEditor.EditControl.Value = track.Effect.TrailingSilenceLength;
          SetEditControlDefaults (header.BindingValueName, timeSpanUpDownEditor.EditControl);

          return timeSpanUpDownEditor;
        }

        default:
          return null;
      }
    }

    /// <summary>
    /// Gives time editors the same text conversion as Effect and a range from zero to
    /// Effect.TimeSpanUIMaxValue. Names without a case keep the control's own step.
    /// </summary>
    private void SetEditControlDefaults (string valueName, TimeSpanUpDown timeSpanUpDown)
    {
      timeSpanUpDown.TimeSpanToStringConverter = new Converter<TimeSpan, string> (Effect.TimeSpanToStringConverter);
      timeSpanUpDown.StringToTimeSpanConverter = new Converter<string, TimeSpan> (Effect.StringToTimeSpanConverter);

      timeSpanUpDown.Minimum = TimeSpan.Zero;
      timeSpanUpDown.Maximum = Effect.TimeSpanUIMaxValue;

      // Steps are 10 seconds for positions and total length, 0.2 seconds for fade lengths and 0.5
      // seconds for trailing silence.
      switch (valueName) {
        case "FadingStart":
        case "TotalLength":
          timeSpanUpDown.Increment = TimeSpan.FromSeconds (10);
          break;

        case "FadingOffset":
        case "FadingLength":
          timeSpanUpDown.Increment = TimeSpan.FromSeconds (0.2);
          break;

        case "TrailingSilenceLength":
          timeSpanUpDown.Increment = TimeSpan.FromSeconds (0.5);
          break;
      }
    }
    #endregion

    #region "sub item editor class"
    /// <summary>
    /// Time editor on which EditEntered and EditLeave both run the given callback.
    /// </summary>
    protected class TimeSpanUpDownListViewSubItemEditor: GenericListViewSubItemEditor<TimeSpanUpDown> {
      public Track Track {
        // Resolves the track through the edited row each time it is read.
        get { return (Item as TrackListViewItem).Track; }
      }

      public TimeSpanUpDownListViewSubItemEditor (ListViewItem item, ListViewItem.ListViewSubItem subItem, EventHandler onEditEntered)
        : base (item, subItem)
      {
        EditEntered += onEditEntered;
        EditLeave += onEditEntered;
      }
      
      protected override Control BeginEdit ()
      {
        // Selects the whole text so that typing replaces the old time.
        EditControl.SelectAll ();
        return EditControl;
      }
    }

    protected class NumericUpDownListViewSubItemEditor: GenericListViewSubItemEditor<NumericUpDown> {
      public Track Track {
        get { return (Item as TrackListViewItem).Track; }
      }
      
      public NumericUpDownListViewSubItemEditor (ListViewItem item, ListViewItem.ListViewSubItem subItem, EventHandler onEditEntered)
        : base (item, subItem)
      {
        EditEntered += onEditEntered;
        EditLeave += onEditEntered;
      }
      
      protected override Control BeginEdit ()
      {
        // Selects the current text so that typing replaces it.
        if (EditControl.Text != null)
          EditControl.Select (0, EditControl.Text.Length);
        
        return EditControl;
      }
    }

    /// <summary>
    /// Drop-down editor for the curve type; unlike the other two editors, it has no BeginEdit
    /// override.
    /// </summary>
    protected class FadingCurveTypeListViewSubItemEditor: ListControlListViewSubItemEditor<FadingCurveTypeDropDownList> {
      public Track Track {
        get { return (Item as TrackListViewItem).Track; }
      }

      public FadingCurveTypeListViewSubItemEditor (ListViewItem item, ListViewItem.ListViewSubItem subItem, EventHandler onEditEntered)
        : base (item, subItem)
      {
        EditEntered += onEditEntered;
        EditLeave += onEditEntered;
      }
    }
    #endregion
  }
}
