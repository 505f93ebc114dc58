/*
 * Flag set in two bit groups: bits 0–2 (SpaceOptionMask) hold space options and bits 4–6
 * (TitleDelimiterOptionMask) hold delimiter options.
 */
using System;

namespace Selraren.Formats.Thbgm {
  [Flags]
  public enum TitleUnificationOptions {
    NoUnify              = 0,
    SingleIdeographicSpace = 1,
    DoubleSpace          = (1 << 1),
    SpaceOptionMask      = 0x07,

    FullWidthTilde       = (1 << 4),
    WaveDash             = (1 << 5),
    /// <summary>
    /// ANDing with 0x70 keeps only FullWidthTilde (16) and WaveDash (32), dropping any space bits.
    /// </summary>
    TitleDelimiterOptionMask = 0x70,
  }
}
