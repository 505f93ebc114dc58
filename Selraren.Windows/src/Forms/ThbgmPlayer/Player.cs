/*
 * A user control that plays the BGM stream of a Track through a PcmStreamPlayer. It offers a
 * play/pause toggle, a stop button, prev/next buttons that only raise events, a volume trackbar, a
 * repeat checkbox, an auto-scroll checkbox, a waveform view with a seek bar, and an effect editor.
 * Setting Track stops playback, closes the open stream and hands the track to the waveform view
 * and effect editor. Play then opens a fresh stream from the track, using BgmSourcePath. A 100 ms
 * timer, started in OnLoad and synchronized to the control, refreshes the position label and the
 * seek bar. After disposal, public members that call RejectDisposed throw ObjectDisposedException.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Timers;
using System.Windows.Forms;

using Selraren.Formats.Thbgm;
using Selraren.Media;

namespace Selraren.Windows.Forms.ThbgmPlayer
{
  public class Player : UserControl {
    public const int MaxVolume = 100;
    public const int MinVolume = 0;
    public const int DefaultVolume = 75;
    public const int DefaultWaveFormZoomScale = 1;

    /// <summary>
    /// Glyphs shared by every Player instance and drawn once in the static constructor; buttonPlay
    /// swaps between the play and pause images to show its current action.
    /// </summary>
    private static Bitmap imageButtonPlay  = new Bitmap(24, 24);
    private static Bitmap imageButtonStop  = new Bitmap(24, 24);
    private static Bitmap imageButtonPause = new Bitmap(24, 24);
    private static Bitmap imageButtonPrev  = new Bitmap(24, 24);
    private static Bitmap imageButtonNext  = new Bitmap(24, 24);

    private bool disposed;
    private PcmStreamPlayer player;
    private Track track;
    private string bgmSourcePath;
    private EffectAppliedBgmStream stream;
    private System.Timers.Timer timer;

    /// <summary>
    /// Each bitmap's index in the array picks its shape, drawn with the ControlText brush on a
    /// transparent background. Prev (index 3) is drawn before next (index 4), and next is built
    /// from prev.
    /// </summary>
    static Player()
    {
      foreach (var img in new Bitmap[] {
        imageButtonPlay,
        imageButtonStop,
        imageButtonPause,
        imageButtonPrev,
        imageButtonNext,
      }) {
        using (var gr = Graphics.FromImage(img)) {
          gr.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
          gr.Clear(Color.Transparent);

          switch (Array.IndexOf(new Bitmap[] {
            imageButtonPlay,
            imageButtonStop,
            imageButtonPause,
            imageButtonPrev,
            imageButtonNext,
          }, img)) {
            // play
            case (0):
              // Right-pointing triangle; for 24 px the corners are (4.8, 4.8), (4.8, 19.2) and the
              // tip (19.2, 12).
              var pt = new PointF[] {
                new PointF(img.Width  * 0.2f, img.Height * 0.2f),
                new PointF(img.Width  * 0.2f, img.Height * 0.8f),
                new PointF(img.Width  * 0.8f, img.Height * 0.5f),
              };
              gr.FillPolygon(SystemBrushes.ControlText, pt);
              break;

            // stop
            case (1):
              var rect = RectangleF.FromLTRB(img.Width * 0.2f, img.Height * 0.2f, img.Width * 0.8f, img.Height * 0.8f);
              gr.FillRectangle(SystemBrushes.ControlText, rect);
              break;

            // pause
            case (2):
              var rect1 = RectangleF.FromLTRB(img.Width * 0.2f, img.Height * 0.2f, img.Width * 0.4f, img.Height * 0.8f);
              var rect2 = RectangleF.FromLTRB(img.Width * 0.6f, img.Height * 0.2f, img.Width * 0.8f, img.Height * 0.8f);
              gr.FillRectangle(SystemBrushes.ControlText, rect1);
              gr.FillRectangle(SystemBrushes.ControlText, rect2);
              break;

            // prev
            case (3):
              // A bar from 10% to 20% of the width, then two left-pointing triangles spanning
              // 20–50% and 50–80%.
              gr.FillRectangle(SystemBrushes.ControlText, RectangleF.FromLTRB(img.Width * 0.1f, img.Height * 0.2f, img.Width * 0.2f, img.Height * 0.8f));
              var pa = new PointF[] {
                new PointF(img.Width  * 0.2f, img.Height * 0.5f),
                new PointF(img.Width  * 0.5f, img.Height * 0.8f),
                new PointF(img.Width  * 0.5f, img.Height * 0.2f),
              };
              gr.FillPolygon(SystemBrushes.ControlText, pa);
              var pb = new PointF[] {
                new PointF(img.Width  * 0.5f, img.Height * 0.5f),
                new PointF(img.Width  * 0.8f, img.Height * 0.8f),
                new PointF(img.Width  * 0.8f, img.Height * 0.2f),
              };
              gr.FillPolygon(SystemBrushes.ControlText, pb);
              break;

            // next
            case (4):
              // Flipping a clone leaves the prev glyph itself unchanged.
              using (Bitmap cln = ((Bitmap) imageButtonPrev.Clone())) {
                cln.RotateFlip(RotateFlipType.RotateNoneFlipX);
                gr.DrawImageUnscaled(cln, 0, 0);
              }
              break;
          }
        }
      }
    }

    public event EventHandler PlayDone;
    public event EventHandler PlayerStatusChanged;
    public event EventHandler TrackChanged;
    public event EventHandler PrevButtonClick;
    public event EventHandler NextButtonClick;

    /// <summary>
    /// Without a player the getter returns TimeSpan.MinValue and the setter does nothing.
    /// </summary>
    public TimeSpan Position {
      get {
        RejectDisposed();

        if (player == null)
          return TimeSpan.MinValue;
        else
          return player.Position;
      }
      set {
        RejectDisposed();

        if (player != null)
          player.Position = value;
      }
    }

    public Track Track {
      get {
        RejectDisposed();
        return track;
      }
      set {
        RejectDisposed();

        // OnTrackChanged ignores the same track; otherwise it stops playback before switching.
        OnTrackChanged(value);
      }
    }

    /// <summary>
    /// An unchanged path is ignored. A new one stops playback, and Play is enabled only if a file
    /// exists at that path.
    /// </summary>
    public string BgmSourcePath {
      get {
        return bgmSourcePath;
      }
      set {
        if (value == bgmSourcePath)
          return;

        this.bgmSourcePath = value;

        Stop();

        this.buttonPlay.Enabled = File.Exists(this.bgmSourcePath);
        waveFormView.BgmSourcePath = this.BgmSourcePath;
      }
    }

    public int Volume {
      get {
        return trackBarVolume.Value;
      }
      set {
        // The TrackBar throws ArgumentOutOfRangeException outside 0..100; its ValueChanged handler
        // passes the new value to the player.
        trackBarVolume.Value = value;
      }
    }

    public bool Repeat {
      get {
        return checkBoxRepeat.Checked;
      }
      set {
        RejectDisposed();

        checkBoxRepeat.Checked = value;

        // The CheckedChanged handler also forwards the value, but only when it actually changes.
        if (player != null)
          player.Repeat = value;
      }
    }

    public bool WaveFormAutoScroll {
      get {
        return checkBoxAutoScroll.Checked;
      }
      set {
        RejectDisposed();

        checkBoxAutoScroll.Checked = value;
        waveFormView.SeekBarAutoTracking = value;
      }
    }

    public int WaveFormZoomScale {
      get {
        return waveFormView.ZoomScale;
      }
      set {
        RejectDisposed();

        // Clamped to the view's limits, e.g. a value below ZoomScaleMin becomes ZoomScaleMin.
        waveFormView.ZoomScale = Math.Min(Math.Max(value, WaveFormView.ZoomScaleMin), WaveFormView.ZoomScaleMax);
      }
    }

    public bool IsPlaying {
      get {
        return (player != null) && player.Playing;
      }
    }

    public bool IsPausing {
      get {
        return (player != null) && player.Pausing;
      }
    }

    public bool ShowPrevNextButtons {
      get {
        return showPrevNextButtons;
      }
      set {
        // Layout is redone only on an actual change.
        if (showPrevNextButtons != value)
          SetPrevNextButtonVisibility(value);
      }
    }
    private bool showPrevNextButtons = true;

    public Player()
    {
      InitializeComponent();

      this.player = PcmStreamPlayer.Create();
      player.PlayDone += new EventHandler(Player_PlayDone);

      // A seek is refused through e.Cancel unless the player is playing. A paused player still
      // counts, since only Playing is checked.
      waveFormView.SeekBarMoved += delegate(object sender, SeekBarMovedEventArgs e) {
        // 再生中でない
        if ((player == null) || !player.Playing) {
          e.Cancel = true;
          return;
        }
        else {
          player.Position = e.SeekBarPosition;
        }
      };

      // The range is set before Value, so DefaultVolume 75 is accepted.
      trackBarVolume.Minimum = MinVolume;
      trackBarVolume.Maximum = MaxVolume;
      trackBarVolume.SmallChange = 1;
      trackBarVolume.LargeChange = 10;
      trackBarVolume.Value = DefaultVolume;
      trackBarVolume.ValueChanged += delegate(object sender, EventArgs e) {
        // Attached after Value is set, so the initial 75 does not pass through here;
        // SetPlayerVolume is called explicitly below.
        SetPlayerVolume();
      };

      // ボリュームツールチップ
      trackBarVolume.Scroll += delegate(object sender, EventArgs e) {
        SetVolumeToolTip();
      };
      trackBarVolume.MouseHover += delegate(object sender, EventArgs e) {
        SetVolumeToolTip();
      };

      // Playing and paused resumes, playing and not paused pauses, and anything else starts a new
      // Play.
      buttonPlay.Click += delegate(object sender, EventArgs e) {
        if ((player != null) && player.Playing) {
          if (player.Pausing)
            Resume();
          else
            Pause();

        }
        else
          Play();
      };
      buttonPlay.Image = imageButtonPlay;
      buttonPlay.ImageAlign = ContentAlignment.MiddleCenter;

      buttonStop.Click += delegate(object sender, EventArgs e) {
        Stop();
      };
      buttonStop.Image = imageButtonStop;
      buttonStop.ImageAlign = ContentAlignment.MiddleCenter;
      buttonStop.Enabled = false;

      buttonPrev.Click += delegate(object sender, EventArgs e) {
        OnPrevButtonClick(EventArgs.Empty);
      };
      buttonPrev.Image = imageButtonPrev;
      buttonPrev.ImageAlign = ContentAlignment.MiddleCenter;

      buttonNext.Click += delegate(object sender, EventArgs e) {
        OnNextButtonClick(EventArgs.Empty);
      };
      buttonNext.Image = imageButtonNext;
      buttonNext.ImageAlign = ContentAlignment.MiddleCenter;

      SetPrevNextButtonVisibility(showPrevNextButtons);

      checkBoxRepeat.CheckedChanged += delegate(object sender, EventArgs e) {
        if (player != null)
          player.Repeat = checkBoxRepeat.Checked;
      };

      checkBoxAutoScroll.CheckedChanged += delegate(object sender, EventArgs e) {
        waveFormView.SeekBarAutoTracking = checkBoxAutoScroll.Checked;
      };

      SetPlayerVolume();

      // ポジション表示タイマ
      timer = new System.Timers.Timer(100);
      timer.Enabled = false;
      timer.AutoReset = true;
      // Elapsed runs on the control's thread, so SetSeekBarPosition can touch the label and the
      // view directly.
      timer.SynchronizingObject = this;
      timer.Elapsed += delegate(object sender, ElapsedEventArgs e) {
        SetSeekBarPosition();
      };

      // Places the label 3 px right of the auto-scroll checkbox.
      labelPosition.Left = checkBoxAutoScroll.Right + 3;
    }

    /// <summary>
    /// Resets the buttons, then raises PlayDone and then PlayerStatusChanged.
    /// </summary>
    private void Player_PlayDone(object sender, EventArgs e)
    {
      DisableStopButton();
      OnPlayDone(EventArgs.Empty);
      OnPlayerStatusChanged(EventArgs.Empty);
    }

    protected override void OnLoad(EventArgs e)
    {
      // The position display starts updating only once the control has loaded.
      timer.Start();
      base.OnLoad(e);
    }

    /// <summary>
    /// The flag makes repeat calls do nothing. Stop runs before disposed is set, because
    /// RejectDisposed would throw afterwards. The handler is detached before the player is closed,
    /// and the stream is closed last.
    /// </summary>
    private void DisposeInternal(bool disposing)
    {
      if (disposing && !disposed) {
        this.Stop();

        if (timer != null) {
          timer.Stop();
          timer.Dispose();
          timer = null;
        }

        if (player != null) {
          player.PlayDone -= new EventHandler(Player_PlayDone);
          player.Close();
          player = null;
        }

        if (stream != null) {
          stream.Close();
          stream = null;
        }

        disposed = true;
      }
    }

    private void SetPrevNextButtonVisibility(bool visible)
    {
      showPrevNextButtons = visible;

      if (showPrevNextButtons) {
        buttonPrev.Visible = true;
        buttonNext.Visible = true;
        // Shown buttons put the panel 8 px right of next; hidden ones let the panel take prev's
        // place.
        panelPlayerControls.Left = buttonNext.Right + 8;
      }
      else {
        buttonPrev.Visible = false;
        buttonNext.Visible = false;
        panelPlayerControls.Left = buttonPrev.Left;
      }
    }

    private void SetVolumeToolTip()
    {
      // P0 formats the ratio as a whole percent in the current culture, e.g. 0.75 shows as 75
      // percent.
      this.toolTipVolume.SetToolTip(this.trackBarVolume, this.GetVolumeRatio().ToString("P0"));
    }

    /// <summary>
    /// Does nothing without a track. The buttons are set before the stream opens and put back if
    /// GetStream throws ArgumentException or FileNotFoundException; FileNotFoundException then
    /// reaches the caller.
    /// </summary>
    public void Play()
    {
      RejectDisposed();

      if (track == null)
        return;

      // The buttons are set before the stream opens.
      buttonPlay.Image = imageButtonPause;
      buttonStop.Enabled = true;

      try {
        // The stream from the previous Play is closed once its playing has stopped.
        player.Stop();
        if (stream != null)
          stream.Close();
        stream = track.GetStream(this.BgmSourcePath);
      }
      catch (FileNotFoundException) {
        buttonPlay.Image = imageButtonPlay;
        buttonStop.Enabled = false;
        throw;
      }
      catch (ArgumentException) {
        buttonPlay.Image = imageButtonPlay;
        buttonStop.Enabled = false;
        return;
      }

      // The volume is reapplied before starting. Repeat is read from the checkbox here, and later
      // toggles reach the player through its CheckedChanged handler.
      SetPlayerVolume();
      player.PlayAsync(stream, stream.Format.GetWaveFormatEx(), checkBoxRepeat.Checked);
      OnPlayerStatusChanged(EventArgs.Empty);
    }

    /// <summary>
    /// Raises PlayerStatusChanged even if nothing was playing. The stream stays open until the next
    /// Play, a track change or disposal closes it.
    /// </summary>
    public void Stop()
    {
      RejectDisposed();

      if (player == null)
        return;

      DisableStopButton();
      player.Stop();

      OnPlayerStatusChanged(EventArgs.Empty);
    }

    public void Pause()
    {
      RejectDisposed();

      if (player == null)
        return;

      // Only the image changes; the stop button stays enabled while paused.
      buttonPlay.Image = imageButtonPlay;
      player.Pause();

      OnPlayerStatusChanged(EventArgs.Empty);
    }

    public void Resume()
    {
      RejectDisposed();

      if (player == null)
        return;

      buttonPlay.Image = imageButtonPause;
      player.Resume();

      OnPlayerStatusChanged(EventArgs.Empty);
    }

    private double GetVolumeRatio()
    {
      // The cast comes before the division, avoiding integer division; with range 0..100 and value
      // 75 the result is 0.75.
      return (double) (trackBarVolume.Value - trackBarVolume.Minimum) / (trackBarVolume.Maximum - trackBarVolume.Minimum);
    }

    private void SetPlayerVolume()
    {
      if (player == null)
        return;

      // 100 × 0.75 gives 75; fractions are truncated by the int cast.
      player.Volume = (int) (100 * this.GetVolumeRatio());
    }

    private void DisableStopButton()
    {
      // invoke
      if (this.InvokeRequired) {
        // Invoke blocks until the method has run again on the control's thread.
        this.Invoke(new MethodInvoker(DisableStopButton));
        return;
      }

      buttonPlay.Image = imageButtonPlay;
      buttonStop.Enabled = false;
    }

    private void SetSeekBarPosition()
    {
      if (player == null)
        return;

      var position = player.Position;

      // Minutes are truncated from TotalMinutes, e.g. 83.5 s shows as 1:23.500.
      labelPosition.Text = string.Format("{0}:{1:D2}.{2:D3}", (int) position.TotalMinutes, position.Seconds, position.Milliseconds);

      // 再生中でかつ一時停止中でなければ、シークバー位置を更新する
      if (this.IsPlaying && !this.IsPausing)
        waveFormView.SeekBarPosition = position;
    }

    /// <summary>
    /// Equality is checked first, so setting the same track does not stop playback. The stream is
    /// closed before the new track is assigned, then the waveform view and effect editor follow it,
    /// and TrackChanged is raised only on a real change.
    /// </summary>
    private void OnTrackChanged(Track newTrack)
    {
      if (track == newTrack)
        return;

      Stop();

      if (stream != null) {
        stream.Close();
        stream = null;
      }

      track = newTrack;
      waveFormView.Track = track;
      effectEditor.Effect = (track == null) ? null : track.Effect;

      OnTrackChanged(EventArgs.Empty);
    }

    /// <summary>
    /// Copying the delegate to a local first means a handler removed between the null check and the
    /// call cannot cause a null invocation; the other raisers do the same.
    /// </summary>
    protected virtual void OnTrackChanged(EventArgs e)
    {
      var h = TrackChanged;

      if (h != null)
        h(this, e);
    }

    protected virtual void OnPlayDone(EventArgs e)
    {
      var h = PlayDone;

      if (h != null)
        h(this, e);
    }

    protected virtual void OnPlayerStatusChanged(EventArgs e)
    {
      var h = PlayerStatusChanged;

      if (h != null)
        h(this, e);
    }

    protected virtual void OnPrevButtonClick(EventArgs e)
    {
      var h = PrevButtonClick;

      if (h != null)
        h(this, e);
    }

    protected virtual void OnNextButtonClick(EventArgs e)
    {
      var h = NextButtonClick;

      if (h != null)
        h(this, e);
    }

    private void RejectDisposed()
    {
      // The message carries the runtime type name, so a subclass reports its own name.
      if (disposed)
        throw new ObjectDisposedException(this.GetType().Name);
    }

    #region Component Designer generated code
    /// <summary>
    /// 必要なデザイナ変数です。
    /// </summary>
    private System.ComponentModel.IContainer components;

    protected override void Dispose(bool disposing)
    {
      // Playback stops and the player closes before the designer components and the base control
      // are disposed.
      DisposeInternal(disposing);

      if (disposing && (components != null))
        components.Dispose();

      base.Dispose(disposing);
    }
    #endregion

    #region Component Designer generated code
    /// <summary>
    /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
    /// 変更しないでください。
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Player));
      this.buttonPlay = new System.Windows.Forms.Button();
      this.buttonStop = new System.Windows.Forms.Button();
      this.trackBarVolume = new System.Windows.Forms.TrackBar();
      this.checkBoxRepeat = new System.Windows.Forms.CheckBox();
      this.labelPosition = new System.Windows.Forms.Label();
      this.buttonPrev = new System.Windows.Forms.Button();
      this.buttonNext = new System.Windows.Forms.Button();
      this.panelPlayerControls = new System.Windows.Forms.Panel();
      this.checkBoxAutoScroll = new System.Windows.Forms.CheckBox();
      this.effectEditor = new Selraren.Windows.Forms.ThbgmPlayer.EffectEditor();
      this.waveFormView = new Selraren.Windows.Forms.ThbgmPlayer.WaveFormView();
      this.toolTipVolume = new System.Windows.Forms.ToolTip(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.trackBarVolume)).BeginInit();
      this.panelPlayerControls.SuspendLayout();
      this.SuspendLayout();
      //
      // buttonPlay
      //
      resources.ApplyResources(this.buttonPlay, "buttonPlay");
      this.buttonPlay.Name = "buttonPlay";
      this.buttonPlay.UseVisualStyleBackColor = true;
      //
      // buttonStop
      //
      resources.ApplyResources(this.buttonStop, "buttonStop");
      this.buttonStop.Name = "buttonStop";
      this.buttonStop.UseVisualStyleBackColor = true;
      //
      // trackBarVolume
      //
      resources.ApplyResources(this.trackBarVolume, "trackBarVolume");
      this.trackBarVolume.Name = "trackBarVolume";
      this.trackBarVolume.TickStyle = System.Windows.Forms.TickStyle.None;
      //
      // checkBoxRepeat
      //
      resources.ApplyResources(this.checkBoxRepeat, "checkBoxRepeat");
      this.checkBoxRepeat.Name = "checkBoxRepeat";
      this.checkBoxRepeat.UseVisualStyleBackColor = true;
      //
      // labelPosition
      //
      resources.ApplyResources(this.labelPosition, "labelPosition");
      this.labelPosition.Name = "labelPosition";
      //
      // buttonPrev
      //
      resources.ApplyResources(this.buttonPrev, "buttonPrev");
      this.buttonPrev.Name = "buttonPrev";
      this.buttonPrev.UseVisualStyleBackColor = true;
      //
      // buttonNext
      //
      resources.ApplyResources(this.buttonNext, "buttonNext");
      this.buttonNext.Name = "buttonNext";
      this.buttonNext.UseVisualStyleBackColor = true;
      //
      // panelPlayerControls
      //
      resources.ApplyResources(this.panelPlayerControls, "panelPlayerControls");
      this.panelPlayerControls.Controls.Add(this.checkBoxAutoScroll);
      this.panelPlayerControls.Controls.Add(this.trackBarVolume);
      this.panelPlayerControls.Controls.Add(this.checkBoxRepeat);
      this.panelPlayerControls.Controls.Add(this.labelPosition);
      this.panelPlayerControls.Name = "panelPlayerControls";
      //
      // checkBoxAutoScroll
      //
      resources.ApplyResources(this.checkBoxAutoScroll, "checkBoxAutoScroll");
      this.checkBoxAutoScroll.Name = "checkBoxAutoScroll";
      this.checkBoxAutoScroll.UseVisualStyleBackColor = true;
      //
      // effectEditor
      //
      resources.ApplyResources(this.effectEditor, "effectEditor");
      this.effectEditor.Effect = null;
      this.effectEditor.Name = "effectEditor";
      this.effectEditor.TabStop = false;
      //
      // waveFormView
      //
      resources.ApplyResources(this.waveFormView, "waveFormView");
      this.waveFormView.BgmSourcePath = null;
      this.waveFormView.Name = "waveFormView";
      this.waveFormView.SeekBarAutoTracking = false;
      this.waveFormView.SeekBarPosition = System.TimeSpan.Parse("00:00:00");
      this.waveFormView.TabStop = false;
      this.waveFormView.Track = null;
      this.waveFormView.ZoomScale = 1;
      //
      // Player
      //
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.panelPlayerControls);
      this.Controls.Add(this.buttonNext);
      this.Controls.Add(this.buttonPrev);
      this.Controls.Add(this.buttonStop);
      this.Controls.Add(this.buttonPlay);
      this.Controls.Add(this.effectEditor);
      this.Controls.Add(this.waveFormView);
      this.Name = "Player";
      ((System.ComponentModel.ISupportInitialize)(this.trackBarVolume)).EndInit();
      this.panelPlayerControls.ResumeLayout(false);
      this.panelPlayerControls.PerformLayout();
      this.ResumeLayout(false);

    }
    #endregion

    /// <summary>
    /// Designer-created child controls, assigned in InitializeComponent.
    /// </summary>
    private WaveFormView waveFormView;
    private EffectEditor effectEditor;
    private System.Windows.Forms.Button buttonPlay;
    private System.Windows.Forms.Button buttonStop;
    private System.Windows.Forms.TrackBar trackBarVolume;
    private System.Windows.Forms.CheckBox checkBoxRepeat;
    private System.Windows.Forms.Label labelPosition;
    private System.Windows.Forms.Button buttonPrev;
    private System.Windows.Forms.Button buttonNext;
    private System.Windows.Forms.Panel panelPlayerControls;
    private System.Windows.Forms.ToolTip toolTipVolume;
    private System.Windows.Forms.CheckBox checkBoxAutoScroll;
  }
}
