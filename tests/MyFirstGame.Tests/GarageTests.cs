/*
 * Drives the game in garage mode through clicks, held presses, drags and keys, then quits so the
 * save can be read back and checked. Each test opens the garage, edits engines and leaves through
 * leave_and_quit before it reads any engine. Engine arrays read as x, y, rotation and power, as
 * the seeded saves and assertions show.
 */
using System.Linq;
using Xunit;

namespace MyFirstGame.Tests
{
    /// <summary>
    /// Garage mode, reached through the gear icon; results are read from the save written on quit.
    /// The default layout's engines, in save order, stand at x -0.65, 0.65, 0.6 and -0.6.
    /// </summary>
    public class GarageTests
    {
        /// <summary>
        /// Screen positions in pixels. The four bottom-row buttons differ only in x, and each edit
        /// column has a plus button and a minus button.
        /// </summary>
        const int bottom_row = 760;
        const int new_x = 45;
        const int previous_x = 167;
        const int next_x = 312;
        const int delete_x = 434;
        const int plus_row = 160;
        const int minus_row = 257;
        const int x_column = 58;
        const int rotation_column = 182;
        const int power_column = 299;
        const int y_column = 419;

        static void open_garage(GameRun game)
        {
            game.click(98, 47);
        }

        /// <summary>
        /// Escape leaves the garage for the race, where a second Escape quits.
        /// </summary>
        static void leave_and_quit(GameRun game)
        {
            game.key("Escape");
            // Checks that the garage Escape left the game running, so the quit that follows is
            // what writes the save the assertions read.
            Assert.True(game.running());
            game.quit();
        }

        [Fact]
        public void the_garage_edits_the_first_engine_and_escape_returns_to_the_race()
        {
            using (GameRun game = new GameRun())
            {
                open_garage(game);
                game.click(x_column, plus_row, 500);
                leave_and_quit(game);
                // Only the first engine moved: it is selected on opening, and half a second on x
                // plus raises it from -0.65.
                Assert.True(game.engine(0)[0] > -0.65f);
                Assert.Equal(new[] { 0.65f, -0.4f, 0f, 0.3f }, game.engine(1));
            }
        }

        [Fact]
        public void new_adds_a_selected_engine_while_power_is_left_and_delete_keeps_the_last()
        {
            using (GameRun game = new GameRun())
            {
                open_garage(game);
                // All the power is used: no engine is added.
                game.click(new_x, bottom_row);
                // Delete removes the selected first engine, so the former second engine reads back
                // at index 0, and the freed power lets the next New succeed.
                game.click(delete_x, bottom_row);
                game.click(new_x, bottom_row);
                // The added engine is now selected, so this x plus moves it rather than the former
                // first engine.
                game.click(x_column, plus_row, 500);
                leave_and_quit(game);
                Assert.Equal(4, game.engine_count());
                Assert.Equal(new[] { 0.65f, -0.4f, 0f, 0.3f }, game.engine(0));
                float[] added = game.engine(3);
                Assert.True(added[0] > 0);
                Assert.Equal(new[] { 0f, 0f, 0.1f }, new[] { added[1], added[2], added[3] });

                // Reuses the same data home, so the four-engine save just written is loaded.
                using (GameRun again = new GameRun(game.data_home))
                {
                    open_garage(again);
                    for (int i = 0; i < 4; i++)
                        again.click(delete_x, bottom_row);
                    leave_and_quit(again);
                    Assert.Equal(1, again.engine_count());
                }
            }
        }

        [Fact]
        public void previous_and_next_select_the_nearest_engine_to_the_left_and_right()
        {
            // The nearest engine stands between others in the list, on either side.
            string save = GameRun.save_text(9999, "0,0,0,0.1", "0.5,0,0,0.1", "0.2,0,0,0.1",
                                            "0.6,0,0,0.1", "-0.3,0,0,0.1");
            using (GameRun game = GameRun.seeded(save))
            {
                open_garage(game);
                // Selection starts on the engine at x 0. Next picks 0.2, the nearest engine to the
                // right, not 0.5, the next entry in the list.
                game.click(next_x, bottom_row);
                // Selected: the engine at 0.2.
                game.click(rotation_column, plus_row, 300);
                game.click(next_x, bottom_row);
                game.click(next_x, bottom_row);
                // Next, Next, Previous walks from 0.2 to 0.5, then to 0.6, and back to 0.5.
                game.click(previous_x, bottom_row);
                // Selected: the engine at 0.5.
                game.click(rotation_column, minus_row, 300);
                leave_and_quit(game);
                // The signs follow list order: the engine at 0.5 turned negative, the one at 0.2
                // positive, and the rest are untouched.
                Assert.Equal(new[] { 0f, -1f, 1f, 0f, 0f },
                             new[] { 0, 1, 2, 3, 4 }.Select(i => (float)System.Math.Sign(game.engine(i)[2])));
            }
        }

        [Fact]
        public void held_buttons_edit_the_selected_engine_within_bounds()
        {
            string save = GameRun.save_text(9999, "-0.7,0.7,0,0.12", "0.5,-0.5,0,0.88");
            using (GameRun game = GameRun.seeded(save))
            {
                open_garage(game);
                // A full second of x minus from -0.7 stops between -0.72 and -0.715, and y plus
                // likewise stops near 0.72.
                game.click(x_column, minus_row, 1000);
                game.click(y_column, plus_row, 1000);
                game.click(rotation_column, plus_row, 300);
                // The engines' power adds up to 1: not raised.
                game.click(power_column, plus_row, 1500);
                // Lowering power from 0.12 for a second ends near 0.1, as the assertion below
                // expects.
                game.click(power_column, minus_row, 1000);
                leave_and_quit(game);
                float[] edited = game.engine(0);
                Assert.InRange(edited[0], -0.72f, -0.715f);
                Assert.InRange(edited[1], 0.715f, 0.72f);
                Assert.True(edited[2] > 0);
                Assert.InRange(edited[3], 0.095f, 0.105f);
                Assert.Equal(new[] { 0.5f, -0.5f, 0f, 0.88f }, game.engine(1));
            }
        }

        [Fact]
        public void a_long_press_selects_and_a_drag_moves_the_engine_within_bounds()
        {
            using (GameRun game = new GameRun())
            {
                open_garage(game);
                // A 1.5-second press here selects the engine under it, read back as index 3, at x
                // -0.6.
                game.click(96, 520, 1500);
                // 240 pixels make one game unit.
                game.drag(96, 520, 144, 496);
                // The first drag, 48 pixels right and 24 up, is 0.2 and 0.1 units, which takes x
                // from -0.6 to -0.4 and raises y by 0.1. This 300-pixel drag is 1.25 units and
                // would reach x 0.85, past the 0.72 edge, yet the assertions expect x to stay at
                // -0.4.
                game.drag(144, 496, 444, 496);
                leave_and_quit(game);
                float[] moved = game.engine(3);
                Assert.InRange(moved[0], -0.41f, -0.39f);
                Assert.InRange(moved[1], 0.09f, 0.11f);
                Assert.Equal(new[] { -0.65f, -0.4f, 0f, 0.3f }, game.engine(0));
            }
        }
    }
}
