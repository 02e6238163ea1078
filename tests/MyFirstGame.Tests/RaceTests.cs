using System.Linq;
using Xunit;

namespace MyFirstGame.Tests
{
    /// <summary>
    /// Race mode, played in the game's window. An engine at game position (x, y) is drawn centred
    /// on (240 + 240x, 520 - 240y).
    /// </summary>
    public class RaceTests
    {
        const int bottom_row = 760;
        const int restart_x = 45;
        const int reverse_x = 167;
        const int play_x = 312;
        const int stop_x = 434;

        /// <summary>
        /// With this engine alone, switched on at frame 0, the craft clears track 0 at frame 958.
        /// </summary>
        const string finishing_engine = "-0.35,0,-10,1";
        const int finishing_engine_x = 156;
        const int finish_frame = 958;

        static readonly string default_save = GameRun.save_text(9999, "-0.65,-0.4,0,0.3", "0.65,-0.4,0,0.3",
                                                                "0.6,-0,-90,0.2", "-0.6,-0,90,0.2");

        [Fact]
        public void start_shows_the_window_and_escape_quits_with_the_default_save()
        {
            using (GameRun game = new GameRun())
            {
                Assert.Contains("WIDTH=480\nHEIGHT=800", game.window_size());
                game.quit();
                Assert.Equal(default_save, System.IO.File.ReadAllText(game.save_path()));
            }
        }

        [Fact]
        public void a_save_is_loaded_and_written_back_and_a_bad_save_gives_the_defaults()
        {
            string save = GameRun.save_text(1234, "0.25,0.5,45,0.4", "-0.5,-0.25,-30,0.6");
            using (GameRun game = GameRun.seeded(save))
            {
                game.quit();
                Assert.Equal(save, System.IO.File.ReadAllText(game.save_path()));

                // A locale whose decimal separator is a comma reads and writes the same save.
                using (GameRun german = new GameRun(game.data_home, "de_DE.UTF-8"))
                {
                    german.quit();
                    Assert.Equal(save, System.IO.File.ReadAllText(german.save_path()));
                }

                System.IO.File.WriteAllText(game.save_path(), "x\n");
                using (GameRun again = new GameRun(game.data_home))
                {
                    again.quit();
                    Assert.Equal(default_save, System.IO.File.ReadAllText(again.save_path()));
                }
            }
        }

        /// <summary>
        /// Starts from a save of the finishing engine alone with the given best time for track 0,
        /// switches the engine on at frame 0 and plays.
        /// </summary>
        static GameRun play_finishing_run(int best)
        {
            GameRun game = GameRun.seeded(GameRun.save_text(best, finishing_engine));
            game.click(finishing_engine_x, 520);
            game.click(play_x, bottom_row);
            return game;
        }

        [Fact]
        public void a_finished_run_records_its_time_and_a_better_time_is_kept()
        {
            foreach (int best in new[] { 9999, 900 })
            {
                using (GameRun game = play_finishing_run(best))
                {
                    game.wait_until(24);
                    game.quit();
                    Assert.Equal(System.Math.Min(best, finish_frame), game.best_time(0));
                }
            }
        }

        [Fact]
        public void a_paused_run_stands_still_and_records_when_played_on()
        {
            using (GameRun game = play_finishing_run(9999))
            {
                game.wait_until(6);
                game.click(play_x, bottom_row);
                game.wait_until(17);
                byte[] paused = game.screenshot();
                // Past the time at which the run would have finished.
                game.wait_until(22);
                Assert.Equal(0, GameRun.differing_pixels(paused, game.screenshot()));
                game.click(play_x, bottom_row);
                game.wait_until(38);
                game.quit();
                Assert.Equal(finish_frame, game.best_time(0));
            }
        }

        [Fact]
        public void restart_goes_back_to_frame_0_with_the_engines_set_there()
        {
            using (GameRun game = play_finishing_run(9999))
            {
                game.wait_until(6);
                // Switched off mid-run: the rest of the run is simulated again without it.
                game.click(finishing_engine_x, 520);
                game.click(restart_x, bottom_row);
                game.click(play_x, bottom_row);
                game.wait_until(30);
                game.quit();
                Assert.Equal(finish_frame, game.best_time(0));
            }
        }

        /// <summary>
        /// Switches an engine on at frame 0, waits until the texts are gone, takes frame 0's view and
        /// plays.
        /// </summary>
        static byte[] play_from_frame_0(GameRun game)
        {
            game.click(84, 616);
            game.wait_until(17);
            byte[] frame_0 = game.screenshot();
            game.click(play_x, bottom_row);
            return frame_0;
        }

        static void assert_stands_still_away_from(byte[] frame_0, GameRun game)
        {
            byte[] stopped = game.screenshot();
            System.Threading.Thread.Sleep(1500);
            Assert.Equal(0, GameRun.differing_pixels(stopped, game.screenshot()));
            Assert.True(GameRun.differing_pixels(frame_0, stopped) > 1000);
        }

        [Fact]
        public void reverse_plays_back_to_frame_0_and_pressed_again_stops()
        {
            using (GameRun game = new GameRun())
            {
                byte[] frame_0 = play_from_frame_0(game);
                game.wait_until(20);
                game.click(reverse_x, bottom_row);
                game.wait_until(21);
                game.click(reverse_x, bottom_row);
                assert_stands_still_away_from(frame_0, game);

                game.click(reverse_x, bottom_row);
                game.wait_until(26);
                // Path markers already played through are drawn in another shade.
                Assert.InRange(GameRun.differing_pixels(frame_0, game.screenshot()), 0, 500);
            }
        }

        [Fact]
        public void stop_stops_the_run()
        {
            using (GameRun game = new GameRun())
            {
                byte[] frame_0 = play_from_frame_0(game);
                game.wait_until(19);
                game.click(stop_x, bottom_row);
                assert_stands_still_away_from(frame_0, game);
            }
        }

        [Fact]
        public void next_track_shows_the_next_way_points_and_eight_come_back_to_track_0()
        {
            using (GameRun game = new GameRun())
            {
                game.wait_until(10);
                Assert.Equal(new[] { true, false }, way_points_at_track_ends(game));

                game.click(382, 47);
                Assert.Equal(new[] { false, true }, way_points_at_track_ends(game));

                for (int i = 0; i < 7; i++)
                    game.click(382, 47);
                Assert.Equal(new[] { true, false }, way_points_at_track_ends(game));
            }
        }

        /// <summary>
        /// Whether a way point is drawn at track 0's end, (20, 40) drawn at (400, 200), and at track
        /// 1's end, (-20, 20) drawn at (80, 360), in one screenshot.
        /// </summary>
        static bool[] way_points_at_track_ends(GameRun game)
        {
            byte[] view = game.screenshot();
            return new[] { (x: 400, y: 200), (x: 80, y: 360) }.Select(p => (p.y * 480 + p.x) * 3)
                .Select(i => view[i + 1] > 180 && view[i] < 100 && view[i + 2] < 100).ToArray();
        }
    }
}
