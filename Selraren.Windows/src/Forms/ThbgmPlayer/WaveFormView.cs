/*
 * Shows a track's audio as a waveform that can be scrolled and zoomed, with time rulers, a seek
 * bar, repeat markers and draggable anchors that edit the track's fading and trailing-silence
 * effect. A nested WaveForm reads peak levels from the effect-applied stream on a background task,
 * in 25 ms parts, and raises events that the control turns into cursor changes and repaints. A
 * change to an effect property lowers a shared re-read point, so only the audio from the earliest
 * changed position onward is read again. Painting draws the whole track once into a cached bitmap
 * at the current zoom and copies the visible slice by the scroll offset. Setting Track rebuilds
 * the WaveForm, so BgmSourcePath must already be set.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Selraren.Windows.Forms.ThbgmPlayer {
  public class WaveFormView : Control {
    /// <summary>
    /// Zoom is a power-of-two exponent: the pixels per second are 2^ZoomScale, so the range -1 to
    /// +5 spans 0.5 to 32 px/s.
    /// </summary>
    public const int ZoomScaleMax = +5;
    public const int ZoomScaleMin = -1; // 2^-1 = 0.5
    public const int ZoomScaleDefault = +1;

    /// <summary>
    /// The scroll bar counts in sixteenths of a second, so a scroll value of 160 is an offset of 10
    /// s.
    /// </summary>
    private const int OffsetScrollValuePerSecondScale = 16;

    public event EventHandler<SeekBarMovedEventArgs> SeekBarMoved;

    /// <summary>
    /// Holds one peak value per channel for every 25 ms part of the stream and fills them in the
    /// background, starting from the first part that is not yet valid.
    /// </summary>
    private class WaveForm : IDisposable {
      public const int WaveFormPartLengthInMilliseconds = 25;

      public event EventHandler Refreshing;
      public event EventHandler Refreshed;
      public event EventHandler Modified;

      /// <summary>
      /// Null when the source file is missing or could not be opened; in that case no waveform is
      /// read, but effect edits are still tracked.
      /// </summary>
      private EffectAppliedBgmStream stream;
      private Effect effect;
      private Task readWaveFormTask = null;
      private CancellationTokenSource readWaveFormCancellation = null;

      /// <summary>
      /// Lets a FadingStart change find the earlier of the old and new start, because audio from
      /// either point onward changes.
      /// </summary>
      private TimeSpan effectPreviousFadingStartTime;

      /// <summary>
      /// Stream frames per part, for example 44100 × 25 / 1000 = 1102 at 44.1 kHz (integer
      /// division).
      /// </summary>
      private readonly int samplesPerWaveFormPart;
      private int totalWaveFormLength = 0;
      /// <summary>
      /// Count of leading parts whose peaks are valid; the background task increases it and Refresh
      /// truncates it.
      /// </summary>
      private int availableWaveFormLength = 0;
      /// <summary>
      /// First part index that is invalid because of an effect change; the next Refresh re-reads
      /// from here.
      /// </summary>
      private int modifiedWaveFormPoint = 0;
      private float[] waveFormLeft = EmptyArray<float>.Instance;
      private float[] waveFormRight = EmptyArray<float>.Instance;

      /// <summary>
      /// Falls back to a WaveForm without a stream when the path is empty or missing, or when
      /// opening the stream throws; the effect is still watched.
      /// </summary>
      public static WaveForm Create(string bgmSourcePath, Track track)
      {
        if (track == null)
          throw new ArgumentNullException("track");

        if (string.IsNullOrEmpty(bgmSourcePath) || !File.Exists(bgmSourcePath))
          return new WaveForm(track.Effect);

        try {
          // The third argument passes the stream format's BlockAlign to GetStream.
          return new WaveForm(track.GetStream(bgmSourcePath, true, track.TrackInfo.StreamFormat.BlockAlign));
        }
        catch {
          return new WaveForm(track.Effect);
        }
      }

      private WaveForm(EffectAppliedBgmStream stream)
        : this(stream.Effect)
      {
        this.stream = stream;

        // Needs the stream's format, so the effect-only constructor leaves this at zero;
        // ReadWaveForm returns early in that case because the stream is null.
        samplesPerWaveFormPart = stream.Format.SamplesPerSecond * WaveFormPartLengthInMilliseconds / 1000;
      }

      private WaveForm(Effect effect)
      {
        if (effect == null)
          throw new ArgumentNullException("effect");

        this.effect = effect;
        // Subscribes to the effect so that edits can lower modifiedWaveFormPoint; Dispose removes
        // this handler.
        this.effect.PropertyChanged += Effect_PropertyChanged;

        effectPreviousFadingStartTime = effect.FadingStart;
      }

      /// <summary>
      /// Clears the handlers before stopping the read task, so a pending Refreshed continuation
      /// finds no subscriber. Then it releases the effect subscription and closes the stream.
      /// </summary>
      public void Dispose()
      {
        Refreshed = null;
        Modified = null;
        AbortAndWait();

        if (effect != null) {
          effect.PropertyChanged -= Effect_PropertyChanged;
          effect = null;
        }

        if (stream != null) {
          stream.Close();
          stream = null;
        }

        availableWaveFormLength = 0;
        waveFormLeft = null;
        waveFormRight = null;
      }

      /// <summary>
      /// Maps each effect property to the earliest audio position it alters and lowers
      /// modifiedWaveFormPoint to that part. For example, moving FadingStart from 120 s to 90 s
      /// gives 90 s, which is part 90000 / 25 = 3600. Other properties are ignored.
      /// </summary>
      private void Effect_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
        // Guards against events that arrive after Dispose has set the effect to null.
        if (effect == null)
          return;

        TimeSpan modifiedPosition;

        if (string.Equals(e.PropertyName, "FadingStart", StringComparison.Ordinal)) {
          var fadingStart = ((Effect)sender).FadingStart;

          modifiedPosition = (fadingStart < effectPreviousFadingStartTime)
            ? fadingStart
            : effectPreviousFadingStartTime;

          effectPreviousFadingStartTime = fadingStart;
        }
        else if (string.Equals(e.PropertyName, "FadingLength", StringComparison.Ordinal)) {
          modifiedPosition = ((Effect)sender).FadingStart;
        }
        else if (string.Equals(e.PropertyName, "TrailingSilenceLength", StringComparison.Ordinal)) {
          modifiedPosition = ((Effect)sender).FadingStart + ((Effect)sender).FadingLength;
        }
        else if (
          string.Equals(e.PropertyName, "FadingCurveType", StringComparison.Ordinal) ||
          string.Equals(e.PropertyName, "FadingCurveCoefficient", StringComparison.Ordinal)
        ) {
          modifiedPosition = ((Effect)sender).FadingStart;
        }
        else {
          return;
        }

        // Math.Min keeps the earliest change when several edits arrive before the next Refresh.
        modifiedWaveFormPoint = Math.Min(modifiedWaveFormPoint, (int)(modifiedPosition.TotalMilliseconds / WaveFormPartLengthInMilliseconds));

        if (Modified != null)
          Modified(this, EventArgs.Empty);
      }

      /// <summary>
      /// Restarts reading from modifiedWaveFormPoint. When reading has not yet reached that point,
      /// it returns and the running task keeps going, because it will produce those parts anyway.
      /// </summary>
      public void Refresh()
      {
        if (availableWaveFormLength < modifiedWaveFormPoint)
          return;

        AbortAndWait();

        // Discards the parts from the modified point onward; the earlier peaks in the arrays are
        // kept and reused.
        availableWaveFormLength = Math.Max(0, modifiedWaveFormPoint);

        ReadWaveForm();
      }

      /// <summary>
      /// Cancels any running read and waits for it to end. A single fault that is not a
      /// cancellation is rethrown; cancellation is ignored. The finally block always disposes and
      /// clears the task and token source, so the next read starts fresh.
      /// </summary>
      private void AbortAndWait()
      {
        if (readWaveFormTask == null)
          return;

        try {
          readWaveFormCancellation.Cancel();

          try {
            readWaveFormTask.Wait();
          }
          catch (AggregateException ex) {
            if (1 == ex.InnerExceptions.Count && !(ex.InnerException is OperationCanceledException))
              throw;
            else
              return;
          }
        }
        finally {
          readWaveFormTask.Dispose();
          readWaveFormTask = null;
          readWaveFormCancellation.Dispose();
          readWaveFormCancellation = null;
        }
      }

      /// <summary>
      /// Sizes the arrays, moves the stream to the first missing part and starts the background
      /// read. Refreshing and Refreshed are posted to the synchronization context that is current
      /// when this runs, which is normally the UI thread.
      /// </summary>
      private void ReadWaveForm()
      {
        if (stream == null)
          return;

        AbortAndWait();

        // The +1 adds room for a final partial part. For example, 2,000,000 frames / 1102 = 1814,
        // so there are 1815 parts.
        totalWaveFormLength = (int)((stream.Length / stream.Format.BlockAlign) / samplesPerWaveFormPart) + 1;

        if (totalWaveFormLength <= availableWaveFormLength)
          return;

        // The arrays only grow, so peaks read earlier stay in place for the parts below
        // availableWaveFormLength.
        if (waveFormLeft.Length < totalWaveFormLength)
          Array.Resize(ref waveFormLeft, totalWaveFormLength);

        if (waveFormRight.Length < totalWaveFormLength)
          Array.Resize(ref waveFormRight, totalWaveFormLength);

        // Positions the stream in bytes at the first part to read, using the frame size from
        // BlockAlign.
        stream.Position = availableWaveFormLength * samplesPerWaveFormPart * stream.Format.BlockAlign;

        Task.Factory.StartNew(() => {
          if (Refreshing != null)
            Refreshing(this, EventArgs.Empty);
        },
          CancellationToken.None,
          TaskCreationOptions.None,
          TaskScheduler.FromCurrentSynchronizationContext()
        );

        readWaveFormCancellation = new CancellationTokenSource();
        readWaveFormTask = Task.Factory.StartNew(
          () => ReadWaveFormCore(readWaveFormCancellation.Token),
          readWaveFormCancellation.Token
        );

        // NotOnFaulted lets Refreshed run after both completion and cancellation, but not after a
        // fault.
        readWaveFormTask.ContinueWith(t => {
          if (Refreshed != null)
            Refreshed(this, EventArgs.Empty);
        },
          CancellationToken.None,
          TaskContinuationOptions.NotOnFaulted,
          TaskScheduler.FromCurrentSynchronizationContext()
        );
      }

      /// <summary>
      /// Runs on a pool thread. For each part it records the largest absolute 16-bit sample per
      /// channel, scaled to about 0..1, and advances availableWaveFormLength. It stops on
      /// cancellation, at the end of the stream, or after the last part.
      /// </summary>
      private void ReadWaveFormCore(CancellationToken ct)
      {
        var reader = new BinaryReader(stream);

        do {
          // Checked once per part, so cancellation takes effect between parts.
          ct.ThrowIfCancellationRequested();

          int leftMax = 0;
          int rightMax = 0;

          for (var i = 0; i < samplesPerWaveFormPart; i++) {
            int leftSample, rightSample;

            try {
              leftSample = reader.ReadInt16();
              rightSample = reader.ReadInt16();
            }
            catch (EndOfStreamException) {
              // A short final part ends early; its peak so far is still stored.
              break;
            }

            // Works out the absolute value: a positive sample that beats the max is taken
            // directly; anything else is negated and compared again. A positive sample that does
            // not beat the max becomes negative and is ignored.
            if (0 < leftSample && leftMax < leftSample)
              leftMax = leftSample;
            else {
              leftSample = -leftSample;

              if (leftMax < leftSample)
                leftMax = leftSample;
            }

            if (0 < rightSample && rightMax < rightSample)
              rightMax = rightSample;
            else {
              rightSample = -rightSample;

              if (rightMax < rightSample)
                rightMax = rightSample;
            }

            // Only every 32nd sample frame is read: 1 frame consumed plus up to 31 skipped, fewer
            // at the part's end so that a part consumes exactly samplesPerWaveFormPart frames. A
            // frame is 4 bytes (two 16-bit channels). This assumes 16-bit stereo data.
            var skip = Math.Min(31, samplesPerWaveFormPart - i - 1);
            i += skip;
            reader.BaseStream.Position += skip * 4;
          }

          // Dividing by 32767 maps full scale to 1.0.
          waveFormLeft[availableWaveFormLength] = leftMax / 32767f;
          waveFormRight[availableWaveFormLength] = rightMax / 32767f;

          availableWaveFormLength++;
          // Keeps modifiedWaveFormPoint in step with progress so Refresh, which re-reads from that
          // point, resumes after what has already been read. A stale point that the UI thread has
          // lowered it to meanwhile is kept.
          Interlocked.CompareExchange(ref modifiedWaveFormPoint, availableWaveFormLength, availableWaveFormLength - 1);
        }
        while (reader.BaseStream.Length > reader.BaseStream.Position && totalWaveFormLength > availableWaveFormLength);
      }

      /// <summary>
      /// Passes each channel's peak array to its callback, together with the starting part index
      /// and the number of parts, worked out by dividing the times by 25 ms. When the start is past
      /// the parts read so far, the callbacks get an empty array and a count of zero. Otherwise the
      /// count is capped at availableWaveFormLength.
      /// </summary>
      public void Fetch(TimeSpan start, TimeSpan length, Action<float[], int, int> fetchLeftWaveForm, Action<float[], int, int> fetchRightWaveForm)
      {
        var sampleStart = (int)(start.TotalMilliseconds / WaveFormPartLengthInMilliseconds);
        var sampleLength = (int)(length.TotalMilliseconds / WaveFormPartLengthInMilliseconds);

        if (availableWaveFormLength < sampleStart) {
          fetchLeftWaveForm(EmptyArray<float>.Instance, 0, 0);
          fetchRightWaveForm(EmptyArray<float>.Instance, 0, 0);
        }
        else {
          sampleLength = Math.Min(availableWaveFormLength, sampleLength);

          fetchLeftWaveForm(waveFormLeft, sampleStart, sampleLength);
          fetchRightWaveForm(waveFormRight, sampleStart, sampleLength);
        }
      }
    }

    /// <summary>
    /// A 9×9 hit target that shows the resize cursor and is placed over each diamond marker that
    /// the parent paints. The transparent extended style and the Opaque style stop it from painting
    /// a background, so the parent's drawing shows through.
    /// </summary>
    private class EffectAnchor : Control {
      protected override CreateParams CreateParams {
        get {
          var cp = base.CreateParams;
          cp.ExStyle = cp.ExStyle | NativeMethods.WS_EX_TRANSPARENT;
          return cp;
        }
      }

      public EffectAnchor()
        : base()
      {
        SetStyle(ControlStyles.Opaque, true);
        UpdateStyles();

        Size = new Size(9, 9);
        Cursor = Cursors.SizeWE;
      }
    }

    /// <summary>
    /// Screen cursor position when a drag began; the drag distance is measured from here.
    /// </summary>
    private Point effectAnchor_InitialCursorPosition;
    private Point effectAnchor_InitialLocation;
    /// <summary>
    /// Copy of the effect taken at drag start. The new values are computed from it, and a non-null
    /// value means a drag is in progress.
    /// </summary>
    private Effect effectAnchor_InitialEffect;
    private Track track;
    private WaveForm waveForm;
    private HScrollBar hscrollOffset;
    private System.Windows.Forms.Button buttonZoomIn;
    private System.Windows.Forms.Button buttonZoomOut;
    private EffectAnchor fadingStartAnchor;
    private EffectAnchor fadingEndAnchor;
    private EffectAnchor trailingSilenceEndAnchor;
    private EffectAnchor[] anchors;
    private ToolTip toolTipAnchor;
    private ToolTip toolTipPosition;
    /// <summary>
    /// Set while a drag handler writes effect properties, so that WaveForm_Modified skips the full
    /// UpdateView.
    /// </summary>
    private bool updatingEffectProperty;
    /// <summary>
    /// The whole track drawn at the current zoom and WaveFormBounds height. It is built on demand
    /// in OnPaint and guarded by cachedWaveFormImageLockObject.
    /// </summary>
    private Bitmap cachedWaveFormImage;

    public string BgmSourcePath { get; set; }

    /// <summary>
    /// Assigning a different track rebuilds the WaveForm, resets the seek bar and redraws;
    /// assigning the same instance does nothing.
    /// </summary>
    public Track Track
    {
      get { return track; }
      set {
        if (track == value)
          return;

        track = value;

        OnTrackChanged();
      }
    }

    public RectangleF XAxisRulerBounds { get; private set; }
    public RectangleF YAxisRulerBounds { get; private set; }
    public RectangleF WaveFormBounds { get; private set; }

    /// <summary>
    /// Negative values throw. A new value repaints only the old and new seek-bar strips, and it
    /// scrolls the view to centre the bar when SeekBarAutoTracking is on.
    /// </summary>
    public TimeSpan SeekBarPosition
    {
      get { return seekBarPosition; }
      set {
        if (value < TimeSpan.Zero)
          throw new ArgumentOutOfRangeException("SeekBarPosition", "must be zero or positive value");

        var lastSeekBarPosition = seekBarPosition;

        seekBarPosition = value;

        UpdateSeekBarPosition(lastSeekBarPosition, SeekBarAutoTracking);
      }
    }

    public bool SeekBarAutoTracking { get; set; }

    /// <summary>
    /// Starts equal to 2^ZoomScaleDefault, so the constructor's SetZoomScale(ZoomScaleDefault) call
    /// returns early.
    /// </summary>
    private float PixelsPerSecondScale = (float)Math.Pow(2, ZoomScaleDefault);
    private int zoomScale = ZoomScaleDefault;

    /// <summary>
    /// Negative pixel shift of the visible slice. For example, a 10 s offset at 2 px/s gives -20,
    /// which moves all content left.
    /// </summary>
    private float OffsetInPixels
    {
      get { return (float)-(Offset.TotalSeconds * PixelsPerSecondScale); }
    }

    private TimeSpan Offset
    {
      get { return TimeSpan.FromSeconds(hscrollOffset.Value / (float)OffsetScrollValuePerSecondScale); }
      set {
        // Converts seconds to scroll units and caps the result at Maximum - LargeChange + 1, the
        // largest value the user can reach with the scroll bar.
        var offsetScroll = (int)(value.TotalSeconds * OffsetScrollValuePerSecondScale);

        hscrollOffset.Value = Math.Min(offsetScroll, hscrollOffset.Maximum - hscrollOffset.LargeChange + 1);
      }
    }

    private float WaveFormBoundsMiddle { get; set; }

    public int ZoomScale
    {
      get { return zoomScale; }
      set { SetZoomScale(value); }
    }

    private Point pointOfLastToolTipPosition = Point.Empty;
    private IContainer components = new Container();
    private TimeSpan seekBarPosition = TimeSpan.Zero;
    private object cachedWaveFormImageLockObject = new object();

    public WaveFormView()
      : base()
    {
      // Double buffering with all painting in WM_PAINT avoids flicker when the seek bar is redrawn
      // often.
      SetStyle(ControlStyles.DoubleBuffer, true);
      SetStyle(ControlStyles.UserPaint, true);
      SetStyle(ControlStyles.AllPaintingInWmPaint, true);

      ResizeRedraw = true;

      // The initial range of 300 s is replaced by UpdateScrollRange once a track and the control
      // size are known.
      this.hscrollOffset = new HScrollBar {
        Anchor = AnchorStyles.Bottom | AnchorStyles.Left,
        Minimum = 0,
        Maximum = 300 * OffsetScrollValuePerSecondScale,
        SmallChange = 10 * OffsetScrollValuePerSecondScale / 2, // = 5s
        LargeChange = 60 * OffsetScrollValuePerSecondScale, // = 60s
      };
      // Scrolling moves the anchors with the content and repaints everything.
      this.hscrollOffset.ValueChanged += (o, e) => {
        UpdateAnchorLocation();
        Refresh();
      };

      this.Controls.Add(this.hscrollOffset);

      this.buttonZoomOut = new System.Windows.Forms.Button {
        Anchor = AnchorStyles.Bottom | AnchorStyles.Right,
        Text = "-",
        TextAlign = ContentAlignment.MiddleCenter,
        FlatStyle = FlatStyle.Flat,
      };

      this.buttonZoomOut.Click += (o, e) => {
        SetZoomScale(Math.Max(this.zoomScale - 1, ZoomScaleMin));
      };

      this.Controls.Add(this.buttonZoomOut);

      this.buttonZoomIn = new System.Windows.Forms.Button {
        Anchor = AnchorStyles.Bottom | AnchorStyles.Right,
        Text = "+",
        TextAlign = ContentAlignment.MiddleCenter,
        FlatStyle = FlatStyle.Flat,
      };

      this.buttonZoomIn.Click += (o, e) => {
        SetZoomScale(Math.Min(this.zoomScale + 1, ZoomScaleMax));
      };

      this.Controls.Add(this.buttonZoomIn);

      this.fadingStartAnchor = new EffectAnchor();
      this.fadingEndAnchor = new EffectAnchor();
      this.trailingSilenceEndAnchor = new EffectAnchor();

      // Used to hide all anchors together and to attach the drag handlers once.
      anchors = new[] {
        this.fadingStartAnchor,
        this.fadingEndAnchor,
        this.trailingSilenceEndAnchor,
      };

      foreach (var anchor in anchors) {
        anchor.MouseDown += EffectAnchor_MouseDown;
        anchor.MouseMove += EffectAnchor_MouseMove;
        anchor.MouseUp += EffectAnchor_MouseUp;
      }

      this.Controls.Add(this.fadingStartAnchor);
      this.Controls.Add(this.fadingEndAnchor);
      this.Controls.Add(this.trailingSilenceEndAnchor);

      // Index 0 is the top of the z-order, so where anchors overlap, the trailing-silence anchor
      // gets the mouse first, then the fading end, then the fading start.
      Controls.SetChildIndex(this.fadingStartAnchor, 2);
      Controls.SetChildIndex(this.fadingEndAnchor, 1);
      Controls.SetChildIndex(this.trailingSilenceEndAnchor, 0);

      // The tooltip handlers read Track when the tooltip is shown, so they always show the current
      // effect values. toolTipAnchor is assigned below, before any hover can happen.
      this.fadingStartAnchor.MouseHover += (sender, e) => {
        var control = (Control)sender;
        var tooltipText = Texts.GetText("FadingStartPoint");

        if (Track != null)
          tooltipText += Environment.NewLine + Effect.TimeSpanToStringConverter(Track.Effect.FadingStart);

        this.toolTipAnchor.Show(tooltipText, control, control.Width, control.Height, 1500);
      };

      this.fadingEndAnchor.MouseHover += (sender, e) => {
        var control = (Control)sender;
        var tooltipText = Texts.GetText("FadingEndPoint");

        if (Track != null) {
          tooltipText +=
            Environment.NewLine +
            Effect.TimeSpanToStringConverter(Track.Effect.FadingStart + Track.Effect.FadingLength) +
            Environment.NewLine +
            Texts.GetText("FadingLength") +
            Environment.NewLine +
            Effect.TimeSpanToStringConverter(Track.Effect.FadingLength);
        }

        this.toolTipAnchor.Show(tooltipText, control, control.Width, control.Height, 1500);
      };

      this.trailingSilenceEndAnchor.MouseHover += (sender, e) => {
        var control = (Control)sender;
        var tooltipText = Texts.GetText("TrackEndPoint");

        if (Track != null) {
          tooltipText +=
            Environment.NewLine +
            Effect.TimeSpanToStringConverter(Track.Effect.TotalLength) +
            Environment.NewLine +
            Texts.GetText("TrailingSilenceLength") +
            Environment.NewLine +
            Effect.TimeSpanToStringConverter(Track.Effect.TrailingSilenceLength);
        }

        this.toolTipAnchor.Show(tooltipText, control, control.Width, control.Height, 1500);
      };

      this.toolTipAnchor = new ToolTip() {
        ShowAlways = false,
      };
      this.toolTipPosition = new ToolTip() {
        ShowAlways = false,
      };

      // Registers every child and tooltip in the container, so that Dispose(true) releases them
      // all.
      this.components.Add(this.hscrollOffset);
      this.components.Add(this.buttonZoomIn);
      this.components.Add(this.buttonZoomOut);
      this.components.Add(this.fadingStartAnchor);
      this.components.Add(this.fadingEndAnchor);
      this.components.Add(this.trailingSilenceEndAnchor);
      this.components.Add(this.toolTipAnchor);
      this.components.Add(this.toolTipPosition);

      SetZoomScale(ZoomScaleDefault);
    }

    /// <summary>
    /// Lays out 16 px rulers along the top and left and a 14 px strip at the bottom, holding the
    /// scroll bar and two 14 px zoom buttons at the right. The waveform fills the rest.
    /// </summary>
    protected override void OnSizeChanged(EventArgs e)
    {
      XAxisRulerBounds = RectangleF.FromLTRB(16, 0, Width, 16);
      YAxisRulerBounds = RectangleF.FromLTRB(0, 16, 16, Height - 14);
      WaveFormBounds = RectangleF.FromLTRB(16, 16, XAxisRulerBounds.Right, YAxisRulerBounds.Bottom);
      WaveFormBoundsMiddle = WaveFormBounds.Top + WaveFormBounds.Height * 0.5f;

      hscrollOffset.Width = ClientSize.Width - 28;
      hscrollOffset.Height = 14;
      hscrollOffset.Left = 0;
      hscrollOffset.Top = ClientSize.Height - 14;

      buttonZoomIn.Width = 14;
      buttonZoomIn.Height = 14;
      buttonZoomIn.Left = ClientSize.Width - 14;
      buttonZoomIn.Top = ClientSize.Height - 14;

      buttonZoomOut.Width = 14;
      buttonZoomOut.Height = 14;
      buttonZoomOut.Left = buttonZoomIn.Left - 14;
      buttonZoomOut.Top = buttonZoomIn.Top;

      UpdateAnchorLocation();

      // The cached bitmap's height comes from WaveFormBounds, so a resize invalidates it.
      DiscardCachedWaveFormImage();

      base.OnSizeChanged(e);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing) {
        if (components != null) components.Dispose();

        if (waveForm != null) {
          waveForm.Dispose();
          waveForm = null;
        }

        DiscardCachedWaveFormImage();
      }

      base.Dispose(disposing);
    }

    /// <summary>
    /// Scroll range and anchor positions depend on the size, which is final once the handle exists.
    /// </summary>
    protected override void OnCreateControl()
    {
      UpdateScrollRange();
      UpdateAnchorLocation();

      base.OnCreateControl();
    }

    /// <summary>
    /// Unsubscribes from the old WaveForm before disposing it, so that none of its events reach
    /// this control after the switch.
    /// </summary>
    private void OnTrackChanged()
    {
      if (waveForm != null) {
        waveForm.Refreshing -= WaveForm_Refreshing;
        waveForm.Refreshed -= WaveForm_Refreshed;
        waveForm.Modified -= WaveForm_Modified;
        waveForm.Dispose();
        waveForm = null;
      }

      // Resets the field directly, so no SeekBarMoved event is raised.
      seekBarPosition = TimeSpan.Zero;
      DiscardCachedWaveFormImage();

      if (track == null) {
        waveForm = null;
      }
      else {
        waveForm = WaveForm.Create(BgmSourcePath, track);
        waveForm.Refreshing += WaveForm_Refreshing;
        waveForm.Refreshed += WaveForm_Refreshed;
        waveForm.Modified += WaveForm_Modified;
        // The first Refresh reads from part 0, because both the available count and the modified
        // point start at zero.
        waveForm.Refresh();
      }

      UpdateView();
    }

    /// <summary>
    /// Throws outside ZoomScaleMin..ZoomScaleMax. The click handlers clamp before calling, so the
    /// buttons stop at the limits.
    /// </summary>
    private void SetZoomScale(int newZoomScale)
    {
      if (newZoomScale < ZoomScaleMin || ZoomScaleMax < newZoomScale)
        throw ExceptionUtils.CreateArgumentMustBeInRange(ZoomScaleMin, ZoomScaleMax, "newZoomScale", newZoomScale);

      if (zoomScale == newZoomScale)
        return;

      zoomScale = newZoomScale;

      PixelsPerSecondScale = (float)Math.Pow(2, newZoomScale);

      // The bitmap width depends on the pixels per second, so a zoom change invalidates it.
      DiscardCachedWaveFormImage();
      UpdateView();
    }

    public void UpdateView()
    {
      UpdateScrollRange();
      UpdateAnchorLocation();
      Refresh();
    }

    /// <summary>
    /// Lets the view scroll until 30 s past the point where the track's end reaches the right edge.
    /// For example, with a 600 s track, 600 px and 2 px/s (300 s visible), Maximum is 330 × 16 - 1
    /// + 960 = 6239, so the highest reachable value is 5280 (330 s). When the track fits, the
    /// result is below LargeChange and scrolling is disabled.
    /// </summary>
    private void UpdateScrollRange()
    {
      var offsetScrollMaximum =
        ((track == null)
          ? 0
          : (int)Math.Ceiling(track.Effect.TotalLength.TotalSeconds - (WaveFormBounds.Width / PixelsPerSecondScale)) + 30
        ) *
        OffsetScrollValuePerSecondScale -
        1 +
        hscrollOffset.LargeChange;

      // Disabling also resets the value to 0, which drops any previous offset.
      if (offsetScrollMaximum < hscrollOffset.LargeChange) {
        hscrollOffset.Value = 0;
        hscrollOffset.Enabled = false;
      }
      else {
        hscrollOffset.Enabled = true;
        hscrollOffset.Maximum = offsetScrollMaximum;
      }
    }

    /// <summary>
    /// Centres each 9 px anchor on its time in pixels, vertically at the middle of the waveform.
    /// Anchors whose right edge falls into the left ruler are hidden.
    /// </summary>
    private void UpdateAnchorLocation()
    {
      if (track == null) {
        foreach (var anchor in anchors) {
          anchor.Visible = false;
        }

        return;
      }

      foreach (var location in new[] {
        new {
          Anchor = this.fadingStartAnchor,
          Location = track.Effect.FadingStart.TotalSeconds,
        },
        new {
          Anchor = this.fadingEndAnchor,
          Location = (track.Effect.FadingStart + track.Effect.FadingLength).TotalSeconds,
        },
        new {
          Anchor = this.trailingSilenceEndAnchor,
          Location = track.Effect.TotalLength.TotalSeconds,
        },
      }) {
        location.Anchor.Location = new Point(
          (int)(location.Location * PixelsPerSecondScale + OffsetInPixels + WaveFormBounds.Left - location.Anchor.Width / 2),
          (int)WaveFormBoundsMiddle - location.Anchor.Height / 2
        );
        location.Anchor.Visible = (YAxisRulerBounds.Right <= location.Anchor.Right);
      }
    }

    /// <summary>
    /// With tracking, it scrolls so that the bar sits at mid-width, clamped to an offset of at
    /// least 0. It then invalidates 4 px strips at the old and new bar positions, and Update paints
    /// them at once.
    /// </summary>
    private void UpdateSeekBarPosition(TimeSpan lastSeekBarPosition, bool tracking)
    {
      if (tracking) {
        Offset = TimeSpan.FromSeconds(
          Math.Max(0, seekBarPosition.TotalSeconds - (WaveFormBounds.Width / 2f / PixelsPerSecondScale))
        );
      }

      var bmpPixelsCurrent = (float)(seekBarPosition.TotalSeconds * PixelsPerSecondScale) + OffsetInPixels + WaveFormBounds.Left;
      var bmpPixelsLast = (float)(lastSeekBarPosition.TotalSeconds * PixelsPerSecondScale) + OffsetInPixels + WaveFormBounds.Left;

      Invalidate(Rectangle.Ceiling(RectangleF.FromLTRB(bmpPixelsCurrent - 2, WaveFormBounds.Top, bmpPixelsCurrent + 2, WaveFormBounds.Bottom)));
      Invalidate(Rectangle.Ceiling(RectangleF.FromLTRB(bmpPixelsLast - 2, WaveFormBounds.Top, bmpPixelsLast + 2, WaveFormBounds.Bottom)));

      Update();
    }

    /// <summary>
    /// Draws, in order, the time ruler, the black background, the full-volume and silence shading,
    /// the fade curve, the cached waveform, the repeat lines, the effect markers, the seek bar and
    /// the title. Later layers cover earlier ones.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e)
    {
      var g = e.Graphics;
      var showEveryTick = false;

      g.Clear(SystemColors.AppWorkspace);

      g.InterpolationMode = InterpolationMode.HighQualityBicubic;
      g.SmoothingMode = SmoothingMode.AntiAlias;

      // Every 10 s tick is drawn and labelled once ticks are more than 40 px apart (above 4 px/s).
      // Otherwise only whole minutes get one.
      showEveryTick = (40 < PixelsPerSecondScale * 10);

      for (var sec = 0; true; sec += 10) {
        var px = sec * PixelsPerSecondScale + OffsetInPixels;

        // Ticks that are scrolled off the left are skipped, and the loop stops once a tick passes
        // the right edge.
        if (px < 0)
          continue;
        else if (XAxisRulerBounds.Width < px)
          break;
        else if (XAxisRulerBounds.Width <= 0)
          break;

        px += XAxisRulerBounds.Left; // offset

        if (showEveryTick || sec % 60 == 0) {
          g.DrawLine(SystemPens.ControlText, px, XAxisRulerBounds.Bottom - 4, px, XAxisRulerBounds.Bottom);
          g.DrawString(TimeSpan.FromSeconds(sec).ToString(@"mm\:ss"), DefaultFont, SystemBrushes.ControlText, px, XAxisRulerBounds.Bottom - 16);
        }
      }

      g.FillRectangle(Brushes.Black, WaveFormBounds);

      if (track != null) {
        var effect = track.Effect;

        // These three values are relative to WaveFormBounds.Left, not to the control's client
        // area.
        var fadingStart = (float)(effect.FadingStart.TotalSeconds * PixelsPerSecondScale) + OffsetInPixels;
        var fadingEnd = (float)((effect.FadingStart + effect.FadingLength).TotalSeconds * PixelsPerSecondScale) + OffsetInPixels;
        var silenceEnd = (float)((effect.FadingStart + effect.FadingLength + effect.TrailingSilenceLength).TotalSeconds * PixelsPerSecondScale) + OffsetInPixels;

        using (var brushLeftCurve = new SolidBrush(Color.FromArgb(64, 0, 64, 255))) {
          // Tints the region before the fade starts as full volume. When the fade start is past
          // the visible width, the whole area is tinted.
          if (WaveFormBounds.Width < fadingStart)
            g.FillRectangle(brushLeftCurve, WaveFormBounds);
          else
            g.FillRectangle(brushLeftCurve, WaveFormBounds.Left, WaveFormBounds.Top - 1, fadingStart, WaveFormBounds.Height);

          g.SmoothingMode = SmoothingMode.None;

          // Shades the area after the trailing silence ends, where the track has stopped.
          using (var brushSilence = new SolidBrush(Color.FromArgb(32, 32, 32))) {
            g.FillRectangle(
              brushSilence,
              RectangleF.FromLTRB(
                WaveFormBounds.Left + silenceEnd,
                WaveFormBounds.Top,
                WaveFormBounds.Right,
                WaveFormBounds.Bottom
              )
            );
          }

          g.DrawLine(SystemPens.ControlText, WaveFormBounds.Left, WaveFormBounds.Top, WaveFormBounds.Right, WaveFormBounds.Top);
          g.DrawLine(SystemPens.ControlText, WaveFormBounds.Left, WaveFormBounds.Top, WaveFormBounds.Left, WaveFormBounds.Bottom);

          g.SmoothingMode = SmoothingMode.AntiAlias;

          // Skips the curve when the whole fade is scrolled off the left or starts beyond the
          // right edge.
          if (!((fadingStart < 0 && fadingEnd < 0) || WaveFormBounds.Width < fadingStart)) {
            PointF[] pointsFadingCurveLeft;

            // Builds the fade as points of (x in pixels, volume from 0 to 1).
            switch (effect.FadingCurveType) {
              case FadingCurveType.None:
                pointsFadingCurveLeft = new[] {
                  new PointF(fadingStart, 1f),
                  new PointF(fadingEnd, 1f),
                };
                break;

              case FadingCurveType.Linear:
                pointsFadingCurveLeft = new[] {
                  new PointF(fadingStart, 1),
                  new PointF(fadingEnd, 0),
                };
                break;

              case FadingCurveType.Exponential:
              case FadingCurveType.Logarithmic:
              case FadingCurveType.Trigonometrical:
                pointsFadingCurveLeft = new PointF[30];

                // Samples 30 points evenly from fade start (cur 0) to fade end (cur 1). Each
                // calculator receives the linear remaining volume 1 - cur.
                for (var i = 0; i < pointsFadingCurveLeft.Length; i++) {
                  var cur = i / (double)(pointsFadingCurveLeft.Length - 1);
                  var vol = 1.0 - cur;

                  if (effect.FadingCurveType == FadingCurveType.Exponential)
                    vol = Effect.CalculateVolumeExponential(vol, effect.FadingCurveCoefficient);
                  else if (effect.FadingCurveType == FadingCurveType.Logarithmic)
                    vol = Effect.CalculateVolumeLogarithmic(vol, effect.FadingCurveCoefficient);
                  else if (effect.FadingCurveType == FadingCurveType.Trigonometrical)
                    vol = Effect.CalculateVolumeTrigonometical(vol, effect.FadingCurveCoefficient);

                  pointsFadingCurveLeft[i] = new PointF((float)(fadingStart + (fadingEnd - fadingStart) * cur), (float)vol);
                }
                break;

              default:
                // Unknown curve types give no points, so nothing is drawn or filled.
                pointsFadingCurveLeft = Selraren.EmptyArray<PointF>.Instance;
                break;
            }

            // The foreground maps volume 1 to the top and 0 to the middle; the background mirrors
            // it, with 1 at the bottom and 0 at the middle. Together they form a symmetric
            // envelope.
            var pointsLeftDisplayCurveForeground = Array.ConvertAll(
              pointsFadingCurveLeft,
              p => new PointF(p.X + WaveFormBounds.Left, (1f - p.Y) * WaveFormBounds.Height * 0.5f + WaveFormBounds.Top)
            );

            var pointsLeftDisplayCurveBackground = Array.ConvertAll(
              pointsFadingCurveLeft,
              p => new PointF(p.X + WaveFormBounds.Left, (p.Y * 0.5f + 0.5f) * WaveFormBounds.Height + WaveFormBounds.Top)
            );

            using (var penLeftCurve = new Pen(Color.FromArgb(128, 0, 64, 255))) {
              g.DrawCurve(penLeftCurve, pointsLeftDisplayCurveForeground);
              g.DrawCurve(penLeftCurve, pointsLeftDisplayCurveBackground);
            }

            // Appends the reversed background points after the foreground points, so that the
            // outline runs along the top and back along the bottom as one closed polygon.
            var pointsLeftPolygonCapacity = pointsLeftDisplayCurveForeground.Length;

            Array.Resize(ref pointsLeftDisplayCurveForeground, pointsLeftDisplayCurveForeground.Length + pointsLeftDisplayCurveBackground.Length);
            Array.Reverse(pointsLeftDisplayCurveBackground);
            Array.Copy(pointsLeftDisplayCurveBackground, 0, pointsLeftDisplayCurveForeground, pointsLeftPolygonCapacity, pointsLeftDisplayCurveBackground.Length);

            g.FillPolygon(brushLeftCurve, pointsLeftDisplayCurveForeground, FillMode.Winding);
          }
        } // using (var brushLeftCurve = new SolidBrush(Color.FromArgb(64, 0, 64, 255)))

        // Copies the visible slice of the full-track bitmap: the source x is -scroll, the current
        // offset in pixels.
        var source = Rectangle.Truncate(WaveFormBounds);
        var scroll = (int)OffsetInPixels;

        // Takes the same lock as DiscardCachedWaveFormImage, so the bitmap cannot be disposed
        // while it is being rebuilt or drawn.
        lock (cachedWaveFormImageLockObject) {
          if (cachedWaveFormImage == null)
            RedrawCachedWaveFormImage();

          // Stays null when the computed bitmap size is not positive; nothing is drawn, and the
          // next paint tries again.
          if (cachedWaveFormImage != null)
            g.DrawImage(cachedWaveFormImage, source, -scroll, 0, source.Width, source.Height, GraphicsUnit.Pixel);
        }

        // repeat bounds
        if (0L < track.TrackInfo.RepeatLength) {
          if (0f < WaveFormBounds.Width) {
            var smoothValue = g.SmoothingMode;

            g.SmoothingMode = SmoothingMode.None;

            // dashed line
            using (var pen = new Pen(Color.LightBlue)) {
              pen.DashStyle = DashStyle.Dash;

              // Starts from the repeat count that TrackInfo reports for the current offset, and
              // draws one numbered dashed line per repeat position until one reaches the right
              // edge. Positions left of the view are skipped.
              var count = track.TrackInfo.CalculateRepeatedTimes(Offset);

              for (; ; count++) {
                var px = (float)(track.TrackInfo.CalculateRepeatPosition(count).TotalSeconds * PixelsPerSecondScale) + OffsetInPixels;

                if (px < 0)
                  continue;
                else if (WaveFormBounds.Width <= px)
                  break;

                px += WaveFormBounds.Left;

                g.DrawLine(pen, px, WaveFormBounds.Top, px, WaveFormBounds.Bottom);
                g.DrawString((count + 1).ToString(), DefaultFont, Brushes.White, px, WaveFormBounds.Top);
              }
            }

            g.SmoothingMode = smoothValue;
          }
        }

        // fading, trailing silence
        {
          var smoothValue = g.SmoothingMode;

          g.SmoothingMode = SmoothingMode.None;

          // The white middle line runs only up to the end of the track, including its trailing
          // silence.
          g.DrawLine(Pens.White, WaveFormBounds.Left, WaveFormBoundsMiddle, WaveFormBounds.Left + silenceEnd, WaveFormBoundsMiddle);

          using (var fadingPen = new Pen(Color.FromArgb(192, 0, 64, 255)))
          {
            fadingPen.DashStyle = DashStyle.Dash;

            g.DrawLine(fadingPen, WaveFormBounds.Left + fadingStart, WaveFormBounds.Top, WaveFormBounds.Left + fadingStart, WaveFormBounds.Bottom);
            g.DrawLine(fadingPen, WaveFormBounds.Left + fadingEnd, WaveFormBounds.Top, WaveFormBounds.Left + fadingEnd, WaveFormBounds.Bottom);
          }

          g.SmoothingMode = SmoothingMode.AntiAlias;

          // Diamonds with a 4.5 px half-width line up with the 9×9 anchor controls placed over
          // them.
          foreach (var point in new[] { fadingStart, fadingEnd, silenceEnd }) {
            var px = (WaveFormBounds.Left + point);
            var py = WaveFormBoundsMiddle;

            var pointsDiamond = new[] {
              new PointF(px - 4.5f, py),
              new PointF(px,        py + 4.5f),
              new PointF(px + 4.5f, py),
              new PointF(px,        py - 4.5f),
            };

            g.FillPolygon(Brushes.White, pointsDiamond);
          }

          g.SmoothingMode = smoothValue;
        }
      } // if (track != null)

      // seekbar
      {
        // Drawn only when the bar is not scrolled off to the left.
        var seekBarPixels = (float)(seekBarPosition.TotalSeconds * PixelsPerSecondScale) + OffsetInPixels;

        if (0 <= seekBarPixels) {
          var smoothValue = g.SmoothingMode;

          g.SmoothingMode = SmoothingMode.None;

          using (var pen = new Pen(Color.Red, 1f)) {
            g.DrawLine(pen, seekBarPixels + WaveFormBounds.Left, WaveFormBounds.Top, seekBarPixels + WaveFormBounds.Left, WaveFormBounds.Bottom);
          }

          g.SmoothingMode = smoothValue;
        }
      }

      if (track != null) {
        g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

        using (var format = StringFormat.GenericDefault.Clone() as StringFormat) {
          format.Alignment = StringAlignment.Near;
          format.LineAlignment = StringAlignment.Far;
          format.FormatFlags |= StringFormatFlags.NoWrap;
          format.Trimming = StringTrimming.EllipsisCharacter;

          // Drawn at the bottom left of the waveform on a single line; a title that is too long is
          // cut off with an ellipsis.
          g.DrawString(track.TrackInfo.Title, DefaultFont, Brushes.White, WaveFormBounds, format);
        }
      }

      base.OnPaint(e);
    }

    /// <summary>
    /// Thread-safe reset of the bitmap; the next OnPaint rebuilds it under the same lock.
    /// </summary>
    private void DiscardCachedWaveFormImage()
    {
      lock (cachedWaveFormImageLockObject) {
        if (cachedWaveFormImage != null) {
          cachedWaveFormImage.Dispose();
          cachedWaveFormImage = null;
        }
      }
    }

    /// <summary>
    /// Called only from OnPaint, under the lock and with a track set. It draws the whole track's
    /// peaks as two mirrored areas, left channel above the middle and right channel below.
    /// </summary>
    private void RedrawCachedWaveFormImage()
    {
      try {
        Cursor = Cursors.WaitCursor;

        var totalLength = track.Effect.TotalLength;
        // One pixel column per time slice. For example, a 180 s track at 2 px/s gives 361 px.
        var bmpWidth = (int)(totalLength.TotalSeconds * PixelsPerSecondScale) + 1;
        var bmpHeight = (int)WaveFormBounds.Height + 1;

        if (bmpWidth <= 0 || bmpHeight <= 0)
          return;

        cachedWaveFormImage = new Bitmap(bmpWidth, bmpHeight, PixelFormat.Format32bppArgb);

        using (var g = Graphics.FromImage(cachedWaveFormImage)) {
          g.Clear(Color.Transparent);

          // Without a WaveForm the bitmap stays transparent but is still cached.
          if (waveForm == null)
            return;

          var waveFormBoundsHalfHeight = WaveFormBounds.Height * 0.5f;
          var waveFormLeft = new PointF[bmpWidth];
          var waveFormRight = new PointF[bmpWidth];

          const int millisecondsPerSecond = 1000;

          // Pixels per 25 ms part. At zoom 1 this is 25 × 2 / 1000 = 0.05, so 20 parts share one
          // pixel. Even at the maximum zoom it is 0.8, below 1, so no pixel between the first and
          // last is skipped.
          var scale = (WaveForm.WaveFormPartLengthInMilliseconds * PixelsPerSecondScale) / millisecondsPerSecond;

          // Every column starts on the middle line, so columns that get no data lie flat.
          for (var i = 0; i < bmpWidth; i++) {
            waveFormLeft[i] = new PointF(i, waveFormBoundsHalfHeight);
            waveFormRight[i] = new PointF(i, waveFormBoundsHalfHeight);
          }

          waveForm.Fetch(TimeSpan.Zero, totalLength,
            (samplesLeft, start, count) => {
              var prev = 0;
              var i = 0;
              var k = start;

              while (i < count) {
                // Each pixel takes its value from the first part that maps to it. Column 0 is
                // never written, because prev starts at 0, so the outline starts on the middle
                // line.
                var j = (int)(i * scale);

                if (waveFormLeft.Length <= j)
                  break;

                // Left peaks are drawn upward: a peak of 1.0 reaches the top of the bitmap.
                if (prev < j) {
                  waveFormLeft[j] = new PointF(
                    j,
                    Math.Min(
                      waveFormLeft[j].Y,
                      waveFormBoundsHalfHeight - samplesLeft[k] * waveFormBoundsHalfHeight
                    )
                  );
                }

                prev = j;

                i++;
                k++;
              }
            },
            (samplesRight, start, count) => {
              var prev = 0;
              var i = 0;
              var k = start;

              while (i < count) {
                var j = (int)(i * scale);

                if (waveFormRight.Length <= j)
                  break;

                // Right peaks are drawn downward from the middle, mirroring the left channel.
                if (prev < j) {
                  waveFormRight[j] = new PointF(
                    j,
                    Math.Max(
                      waveFormRight[j].Y,
                      waveFormBoundsHalfHeight + samplesRight[k] * waveFormBoundsHalfHeight
                    )
                  );
                }

                prev = j;

                i++;
                k++;
              }
            }
          );

          if (1 < waveFormLeft.Length && 1 < waveFormRight.Length) {
            g.SmoothingMode = SmoothingMode.AntiAlias;

            using (var penWaveLine = new Pen(Color.FromArgb(192, 96, 160, 255), 1))
            using (var brushWaveFill = new SolidBrush(Color.FromArgb(96, 96, 160, 255))) {
              g.DrawLines(penWaveLine, waveFormLeft);
              g.DrawLines(penWaveLine, waveFormRight);

              // Filling each polyline closes it from its last point back to its first, which sits
              // on the middle line, so the area under the outline is filled.
              g.FillPolygon(brushWaveFill, waveFormLeft, FillMode.Winding);
              g.FillPolygon(brushWaveFill, waveFormRight, FillMode.Winding);
            }
          }
        } // using (var g = Graphics.FromImage(cachedWaveFormImage))
      } // try
      finally {
        Cursor = Cursors.Default;
      }
    }

    /// <summary>
    /// Inverts the x mapping used for drawing: pixels minus the left edge minus the offset, divided
    /// by the pixels per second.
    /// </summary>
    private TimeSpan ConvertPointToPosition(Point point)
    {
      return TimeSpan.FromSeconds((point.X - WaveFormBounds.Left - OffsetInPixels) / PixelsPerSecondScale);
    }

    protected override void OnClick(EventArgs e)
    {
      var cursorInClient = PointToClient(Cursor.Position);

      if (WaveFormBounds.Contains(cursorInClient)) {
        var position = ConvertPointToPosition(cursorInClient);

        // Clicks beyond the track's total length are ignored, and accepted clicks go through
        // OnSeekBarMoved so that handlers can cancel them.
        if (track != null && position <= track.Effect.TotalLength)
          OnSeekBarMoved(new SeekBarMovedEventArgs(position));
      }

      base.OnClick(e);
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
      var pt = new Point(e.X, e.Y);

      // Shows the position tooltip (mm:ss.fff) only when the pointer has actually moved inside the
      // waveform.
      if (pointOfLastToolTipPosition != pt) {
        if (WaveFormBounds.Contains(pt)) {
          var position = ConvertPointToPosition(pt);

          this.toolTipPosition.Show(position.ToString(@"mm\:ss\.fff"), this, pt.X + 10, pt.Y + 3, 2000);

          pointOfLastToolTipPosition = pt;
        }
      }

      base.OnMouseMove(e);
    }

    /// <summary>
    /// Raises SeekBarMoved first; a handler that sets Cancel keeps the bar where it is. An accepted
    /// move never auto-scrolls.
    /// </summary>
    protected virtual void OnSeekBarMoved(SeekBarMovedEventArgs e)
    {
      if (SeekBarMoved != null)
        SeekBarMoved(this, e);

      if (!e.Cancel) {
        var lastSeekBarPosition = seekBarPosition;

        seekBarPosition = e.SeekBarPosition;

        UpdateSeekBarPosition(lastSeekBarPosition, false);
      }
    }

    private bool IsEffectAnchorDragging { get { return effectAnchor_InitialEffect != null; } }

    private void EffectAnchor_MouseDown(object sender, MouseEventArgs e)
    {
      if (Track == null)
        return;

      // drag start
      effectAnchor_InitialLocation = ((Control)sender).Location;
      // A cloned snapshot, so that each move can be computed from the original values rather than
      // adding up deltas.
      effectAnchor_InitialEffect = Track.Effect.Clone();
      effectAnchor_InitialCursorPosition = Cursor.Position;
    }

    private void EffectAnchor_MouseMove(object sender, MouseEventArgs e)
    {
      if (Track == null)
        return;

      // Moves without a preceding MouseDown on an anchor are ignored.
      if (!IsEffectAnchorDragging)
        return;

      // dragging
      var cursorDelta = TimeSpan.FromSeconds(
        (Cursor.Position.X - effectAnchor_InitialCursorPosition.X) / PixelsPerSecondScale
      );

      // Turns the horizontal cursor distance into seconds and adds it to the one property each
      // anchor controls, with a floor of zero. For example, dragging 30 px at 2 px/s adds 15 s.
      // The fade-end anchor changes the length, so the end moves while the start stays put.
      try {
        updatingEffectProperty = true;

        if (sender == fadingStartAnchor) {
          var fadingStart = effectAnchor_InitialEffect.FadingStart + cursorDelta;

          Track.Effect.FadingStart = (fadingStart < TimeSpan.Zero) ? TimeSpan.Zero : fadingStart;
        }
        else if (sender == fadingEndAnchor) {
          var fadingLength = effectAnchor_InitialEffect.FadingLength + cursorDelta;

          Track.Effect.FadingLength = (fadingLength < TimeSpan.Zero) ? TimeSpan.Zero : fadingLength;
        }
        else if (sender == trailingSilenceEndAnchor) {
          var trailingSilenceLength = effectAnchor_InitialEffect.TrailingSilenceLength + cursorDelta;

          Track.Effect.TrailingSilenceLength = (trailingSilenceLength < TimeSpan.Zero) ? TimeSpan.Zero : trailingSilenceLength;
        }
      }
      finally {
        updatingEffectProperty = false;
      }

      UpdateAnchorLocation();
      // Repaints from the further left of the current fading-start anchor and the dragged anchor's
      // start position, minus 5 px, to the right edge.
      Invalidate(
        Rectangle.FromLTRB(
          Math.Min(this.fadingStartAnchor.Left, effectAnchor_InitialLocation.X) - 5,
          (int)WaveFormBounds.Top,
          (int)WaveFormBounds.Right,
          (int)WaveFormBounds.Bottom
        )
      );
      Update();
    }

    /// <summary>
    /// Ends the drag and re-reads the waveform from the earliest point changed during the drag;
    /// Effect_PropertyChanged lowered that point even while Modified was ignored. The scroll range
    /// is updated because the total length may have changed.
    /// </summary>
    private void EffectAnchor_MouseUp(object sender, MouseEventArgs e)
    {
      // drag finish
      effectAnchor_InitialEffect = null;

      if (waveForm != null)
        waveForm.Refresh();

      UpdateScrollRange();
      Refresh();
    }

    private void WaveForm_Refreshing(object sender, EventArgs e)
    {
      Cursor = Cursors.AppStarting;
    }

    /// <summary>
    /// Runs on the UI context after a read ends; it drops the stale bitmap so that the next paint
    /// draws the new peaks.
    /// </summary>
    private void WaveForm_Refreshed(object sender, EventArgs e)
    {
      DiscardCachedWaveFormImage();
      InvalidateWaveFormBounds();

      Cursor = Cursors.Default;
    }

    /// <summary>
    /// During a drag it does nothing, and the refresh happens on MouseUp instead. Otherwise it
    /// restarts reading from the changed point and drops the bitmap, and it also redraws the whole
    /// view unless a drag handler is writing effect properties.
    /// </summary>
    private void WaveForm_Modified(object sender, EventArgs e)
    {
      if (IsEffectAnchorDragging)
        return;

      waveForm.Refresh();
      DiscardCachedWaveFormImage();

      if (!updatingEffectProperty)
        UpdateView();
    }

    private void InvalidateWaveFormBounds()
    {
      // Marshals to the UI thread when called from another thread, since Invalidate and Update
      // need the control's own thread.
      if (InvokeRequired) {
        Invoke((MethodInvoker)InvalidateWaveFormBounds);
        return;
      }

      Invalidate(Rectangle.Ceiling(WaveFormBounds));
      Update();
    }
  }
}
