/*
 * Pairs a track's info with its playback effect, a checked flag and a dirty flag. The dirty flag
 * turns on whenever the effect raises PropertyChanged and stays on until ClearDirty. Clone returns
 * a track with its own effect copy, wired the same way. GetStream opens an endlessly repeating
 * stream with the effect applied.
 */
using System;

using Selraren.Formats.Thbgm;

namespace Selraren.Windows.Forms.ThbgmPlayer {
  public class Track : ICloneable {
    public TrackInfo TrackInfo {
      get; private set;
    }

    public Effect Effect {
      get; private set;
    }

    public bool IsDirty {
      get; private set;
    }

    public bool Checked {
      get; internal set;
    }

    /// <summary>
    /// A new track gets the default effect for its info and starts checked and clean.
    /// </summary>
    public Track(TrackInfo trackInfo)
      : this(trackInfo, Effect.CreateDefault(trackInfo), true)
    {
    }

    public Track(TrackInfo trackInfo, Effect effect, bool @checked)
    {
      this.TrackInfo = trackInfo;

      this.Effect = effect;
      this.Effect.PropertyChanged += (e, m) => {
        this.IsDirty = true;
      };

      this.Checked = @checked;
    }

    #region "ICloneable"
    object ICloneable.Clone()
    {
      return this.Clone();
    }

    public virtual Track Clone() {
      // MemberwiseClone copies the TrackInfo reference and the dirty and checked flags as they
      // are.
      var result = (Track)this.MemberwiseClone();

      result.Effect = this.Effect.Clone();
      // The cloned effect has no handlers, so the copy listens to it as the constructor does.
      result.Effect.PropertyChanged += (e, m) => {
        result.IsDirty = true;
      };

      return result;
    }
    #endregion

    public EffectAppliedBgmStream GetStream(string bgmSourcePath)
    {
      // A null path selects the TrackInfo overload that takes no source path; any other path is
      // passed on.
      if (bgmSourcePath == null)
        return TrackInfo.GetStream<EffectAppliedBgmStream>(Repeat.Infinite, this.Effect);
      else
        return TrackInfo.GetStream<EffectAppliedBgmStream>(bgmSourcePath, Repeat.Infinite, this.Effect);
    }

    public EffectAppliedBgmStream GetStream(string bgmSourcePath, bool loadOnMemory, int bufferSize)
    {
      if (bgmSourcePath == null)
        return TrackInfo.GetStream<EffectAppliedBgmStream>(Repeat.Infinite, loadOnMemory, this.Effect, bufferSize);
      else
        return TrackInfo.GetStream<EffectAppliedBgmStream>(bgmSourcePath, Repeat.Infinite, loadOnMemory, this.Effect, bufferSize);
    }

    internal void SetDirty()
    {
      this.IsDirty = true;
    }

    public void ClearDirty()
    {
      this.IsDirty = false;
    }
  }

  /// <summary>
  /// Closes the generic list view over TrackListViewItem.
  /// </summary>
  public class TrackListView : TrackListView<TrackListViewItem> {
    public TrackListView()
    {
    }
  }
}
