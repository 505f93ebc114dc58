/*
 * Binds one list row to a Track and keeps its cells in step with that track. Assigning Track
 * subscribes to the track's Effect.PropertyChanged, fills the cells if the row is already in a
 * ListView, and copies the track's checked state. Every later effect change refreshes the row and,
 * when the owner is an ITrackListView, its summary row too.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Selraren.Formats.Thbgm;

namespace Selraren.Windows.Forms.ThbgmPlayer {
  public class TrackListViewItem: ListViewItem {
    private Track track;

    public Track Track {
      get { return track; }
      internal set {
        if (value == null)
          throw new ArgumentNullException ();

        // Unsubscribing the previous effect first means a replaced track no longer refreshes this
        // row.
        if (track != null)
          track.Effect.PropertyChanged -= Effect_PropertyChanged;

        track = value;
        track.Effect.PropertyChanged += Effect_PropertyChanged;

        // Sub-items are filled only when the item is already in a ListView, because
        // UpdateSubItems reads ListView.Columns.
        UpdateSubItems ();
      }
    }

    /// <summary>
    /// Parameterless so that TrackListView can create rows with new(); Track must then be assigned
    /// before the row is updated or shown.
    /// </summary>
    public TrackListViewItem ()
    {
    }

    public TrackListViewItem (Track track)
    {
      if (track == null)
        throw new ArgumentNullException ("track");

      Track = track;
    }

    protected virtual void UpdateSubItems ()
    {
      // resize; a row not yet in a list view has no columns to fill
      if (ListView != null && SubItems.Count != ListView.Columns.Count) {
        SubItems.Clear ();
        for (int i = 0; i < ListView.Columns.Count; i++)
          SubItems.Add (string.Empty);
      }

      for (int i = 0; ListView != null && i < ListView.Columns.Count; i++)
        SubItems[i].Text = GetSubItemText (ListView.Columns[i] as TrackListViewColumnHeader);

      // Runs even outside a ListView, so the row's check box follows Track.Checked after every
      // update.
      this.Checked = this.Track.Checked;
    }

    protected virtual string GetSubItemText (TrackListViewColumnHeader header)
    {
      switch (header.BindingValueName) {
        case "TrackNumber":
          return Track.TrackInfo.TrackNumber.ToString ();

        case "Title":
          return Track.TrackInfo.Title;

        case "IsDirty":
          return Track.IsDirty.ToString ();

        case "TotalLength":
          return ConvertTimeSpanToString (Track.Effect.TotalLength);

        case "RepeatedTimes":
          return Track.TrackInfo.CalculateRepeatedTimes (Track.Effect.TotalLength).ToString ();

        case "FadingStart":
          return ConvertTimeSpanToString (Track.Effect.FadingStart);

        case "FadingLength":
          return ConvertTimeSpanToString (Track.Effect.FadingLength);

        case "FadingCurveType":
          return Texts.GetText (Track.Effect.FadingCurveType);

        case "FadingCurveCoefficient":
          // The coefficient is shown only for the curve types that use it; others show '-'.
          switch (Track.Effect.FadingCurveType) {
            case FadingCurveType.Exponential:
            case FadingCurveType.Logarithmic:
            case FadingCurveType.Trigonometrical:
              return Track.Effect.FadingCurveCoefficient.ToString ("F2");

            default:
              return "-";
          }

        case "TrailingSilenceLength":
          return ConvertTimeSpanToString (Track.Effect.TrailingSilenceLength);

        default:
          return string.Empty;
      }
    }

    /// <summary>
    /// Minutes are not capped at 59: 75.5 seconds gives 1:15.500, and 65 minutes gives 65:00.000.
    /// </summary>
    protected internal static string ConvertTimeSpanToString (TimeSpan t)
    {
      return string.Format ("{0}:{1:D2}.{2:D3}", (int) t.TotalMinutes, t.Seconds, t.Milliseconds);
    }

    private void Effect_PropertyChanged (object sender, PropertyChangedEventArgs e)
    {
      // Events from an effect other than the current track's are ignored.
      if (sender == track.Effect)
        OnEffectPropertyChanged (e);
    }

    protected virtual void OnEffectPropertyChanged (PropertyChangedEventArgs e)
    {
      UpdateSubItems ();

      // The summary row is refreshed too, since its totals and shared values depend on every
      // track.
      if (ListView is ITrackListView)
        (ListView as ITrackListView).UpdateAllTracksItemSubItems ();
    }
  }
}
