namespace Selraren.Media {
  /// <summary>
  /// The fields of a WAVEFORMATEX: how PCM samples are laid out.
  /// </summary>
  public class WaveFormatEx {
    public const ushort WaveFormatPcm = 1;

    public ushort FormatTag { get; set; }
    public ushort Channels { get; set; }
    public int SamplesPerSecond { get; set; }
    public int AverageBytesPerSecond { get; set; }
    public ushort BlockAlign { get; set; }
    public ushort BitsPerSample { get; set; }
  }
}
