using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// The stand-in games, the sound device and Windows Forms are shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Selraren.Tests {
  /// <summary>
  /// The stand-ins of stubs/: games made once by stubs/make-games, and the sound device.
  /// </summary>
  internal static class StandIn {
    public static readonly string Root = FindRoot();

    private static readonly Lazy<string> games = new Lazy<string>(() => {
      var folder = Path.Combine(Path.GetTempPath(), "selraren-games-" + Process.GetCurrentProcess().Id);
      using (var python = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(Root, "stubs", "make-games") + "\" \"" + folder + "\"") { UseShellExecute = false })) {
        python.WaitForExit();
        Assert.Equal(0, python.ExitCode);
      }
      return folder;
    });

    public static string Th06Wave(int track)
    {
      return Path.Combine(games.Value, "th06", "bgm", string.Format("th06_{0:D2}.wav", track));
    }

    public static string Th07Dat {
      get { return Path.Combine(games.Value, "th07", "thbgm.dat"); }
    }

    /// <summary>
    /// Points ALSA at stubs/asound.conf (unless the run already does) and PCM_OUT at a new file.
    /// </summary>
    public static string NewPcmOut()
    {
      if (Environment.GetEnvironmentVariable("ALSA_CONFIG_PATH") == null)
        Environment.SetEnvironmentVariable("ALSA_CONFIG_PATH", Path.Combine(Root, "stubs", "asound.conf"));

      var path = Path.GetTempFileName();
      Environment.SetEnvironmentVariable("PCM_OUT", path);
      return path;
    }

    /// <summary>
    /// Runs the form's messages until the condition holds, or for at most the time given.
    /// </summary>
    public static bool PumpUntil(Func<bool> condition, double seconds = 15)
    {
      var waited = Stopwatch.StartNew();

      while (!condition()) {
        if (TimeSpan.FromSeconds(seconds) < waited.Elapsed)
          return false;
        System.Windows.Forms.Application.DoEvents();
        System.Threading.Thread.Sleep(20);
      }

      return true;
    }

    private static string FindRoot()
    {
      var folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);

      while (!File.Exists(Path.Combine(folder.FullName, "stubs", "make-games")))
        folder = folder.Parent;

      return folder.FullName;
    }
  }
}
