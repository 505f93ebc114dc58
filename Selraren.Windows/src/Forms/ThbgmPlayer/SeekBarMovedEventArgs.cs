/*
 * Cancellable event arguments that carry a seek-bar position as a TimeSpan; Cancel starts false,
 * and any handler may set it to true.
 */
using System;
using System.ComponentModel;

namespace Selraren.Windows.Forms.ThbgmPlayer {
  public class SeekBarMovedEventArgs : CancelEventArgs {
    public TimeSpan SeekBarPosition { get; private set; }

    public SeekBarMovedEventArgs(TimeSpan seekBarPosition)
      : base(false)
    {
      this.SeekBarPosition = seekBarPosition;
    }
  }
}
