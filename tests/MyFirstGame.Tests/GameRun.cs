using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MyFirstGame.Tests
{
    /// <summary>
    /// The built game in its own process, with a save folder of its own, played through xdotool on
    /// its window as a player would.
    /// </summary>
    class GameRun : IDisposable
    {
        static readonly string game_dll = Path.Combine(AppContext.BaseDirectory.Replace(
            Path.Combine("tests", "MyFirstGame.Tests"), "src"), "MyFirstGame.dll");

        public readonly string data_home;
        private Process process;
        private string window;
        private Stopwatch since_start = Stopwatch.StartNew();

        public GameRun(string data_home = null, string locale = "C.UTF-8")
        {
            this.data_home = data_home ?? Directory.CreateTempSubdirectory().FullName;
            ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + game_dll + "\"");
            info.Environment["XDG_DATA_HOME"] = this.data_home;
            info.Environment["LC_ALL"] = locale;
            process = Process.Start(info);
            // The game opens and closes a hidden window before its own; a search can fail while
            // that one goes away, so it is tried again.
            Stopwatch waited = Stopwatch.StartNew();
            while ((window = run("xdotool", "search --onlyvisible --pid " + process.Id)) == "")
            {
                Assert.True(waited.Elapsed.TotalSeconds < 30, "the game opened no window");
                Thread.Sleep(100);
            }
            window = window.Split('\n')[0];
            Thread.Sleep(1500);
        }

        /// <summary>
        /// Starts the game once so that it makes its save, puts the given text in the save, then
        /// starts the game again.
        /// </summary>
        public static GameRun seeded(string save)
        {
            using (GameRun first = new GameRun())
            {
                first.quit();
                File.WriteAllText(first.save_path(), save);
                return new GameRun(first.data_home);
            }
        }

        /// <summary>
        /// A save with the given engine lines, track 0's best time and 9999 for the other tracks.
        /// </summary>
        public static string save_text(int best, params string[] engines)
        {
            return string.Join("\n", new[] { engines.Length.ToString() }.Concat(engines)
                .Concat(new[] { best.ToString() }).Concat(Enumerable.Repeat("9999", 7))) + "\n";
        }

        public string save_path()
        {
            return Directory.GetFiles(Path.Combine(data_home, "IsolatedStorage"), "*", SearchOption.AllDirectories)
                .Single(f => f.EndsWith("RocketRally\\save.txt"));
        }

        /// <summary>
        /// The values of the i-th engine line of the save: x, y, dir, power.
        /// </summary>
        public float[] engine(int i)
        {
            return File.ReadAllLines(save_path())[i + 1].Split(',')
                .Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
        }

        public int engine_count()
        {
            return int.Parse(File.ReadAllLines(save_path())[0]);
        }

        public int best_time(int track)
        {
            return int.Parse(File.ReadAllLines(save_path())[engine_count() + 1 + track]);
        }

        public void click(int x, int y, int milliseconds = 200)
        {
            run("xdotool", "mousemove --window " + window + " " + x + " " + y + " mousedown 1");
            Thread.Sleep(milliseconds);
            run("xdotool", "mouseup 1");
            Thread.Sleep(200);
        }

        /// <summary>
        /// SDL under Xvfb sees a move made with the left button held only at the next button
        /// event, so the move is followed by a click of button 3, which the game does not read.
        /// </summary>
        public void drag(int x, int y, int to_x, int to_y)
        {
            run("xdotool", "mousemove --window " + window + " " + x + " " + y + " mousedown 1");
            Thread.Sleep(300);
            run("xdotool", "mousemove --window " + window + " " + to_x + " " + to_y + " sleep 0.2 click 3");
            Thread.Sleep(200);
            run("xdotool", "mouseup 1");
            Thread.Sleep(200);
        }

        public void key(string name)
        {
            run("xdotool", "windowfocus --sync " + window + " keydown " + name + " sleep 0.2 keyup " + name);
            Thread.Sleep(200);
        }

        public void quit()
        {
            key("Escape");
            Assert.True(process.WaitForExit(10000), "the game did not quit");
        }

        public bool running()
        {
            return !process.HasExited;
        }

        /// <summary>
        /// Waits until the given time has passed since the game was started.
        /// </summary>
        public void wait_until(double seconds)
        {
            double left = seconds - since_start.Elapsed.TotalSeconds;
            if (left > 0)
                Thread.Sleep(TimeSpan.FromSeconds(left));
        }

        public string window_size()
        {
            return run("xdotool", "getwindowgeometry --shell " + window);
        }

        /// <summary>
        /// The window's pixels, three bytes each.
        /// </summary>
        public byte[] screenshot()
        {
            using (Process p = Process.Start(new ProcessStartInfo("import", "-window " + window + " -depth 8 rgb:-")
                                             { RedirectStandardOutput = true }))
            {
                MemoryStream pixels = new MemoryStream();
                p.StandardOutput.BaseStream.CopyTo(pixels);
                p.WaitForExit();
                return pixels.ToArray();
            }
        }

        public static int differing_pixels(byte[] a, byte[] b)
        {
            int count = 0;
            for (int i = 0; i < a.Length; i += 3)
            {
                if (a[i] != b[i] || a[i + 1] != b[i + 1] || a[i + 2] != b[i + 2])
                    count++;
            }
            return count;
        }

        private static string run(string file, string arguments)
        {
            using (Process p = Process.Start(new ProcessStartInfo(file, arguments) { RedirectStandardOutput = true }))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output.Trim();
            }
        }

        public void Dispose()
        {
            if (!process.HasExited)
            {
                process.Kill();
                process.WaitForExit();
            }
            process.Dispose();
        }
    }
}
