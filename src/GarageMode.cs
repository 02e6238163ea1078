/*
 * Runs an editing screen for arranging engines around a centre point; LoadContent must run before
 * Update or Draw. Update follows each mouse press through can_press and time_down, selects or
 * drags engines, applies bottom-row commands (new, previous, next, delete) once on release and
 * top-row adjustments (X, Y, rotation, power) on every frame they are held. Selection lives in
 * each engine's is_selected flag, which the next Update turns into cur_engine. Draw shows numeric
 * readouts, the engines, a marker that follows a drag and a widget fed with summed torque and
 * thrust.
 */
using System;
using System.Collections.Generic;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace MyFirstGame
{
    class GarageMode : Mode
    {
        /// <summary>
        /// Keeps references to the lists passed in, so engines added, moved or removed here change
        /// the caller's list directly.
        /// </summary>
        public void LoadContent(GraphicsDevice GraphicsDevice, ContentManager Content, List<Mode> modes, List<Engine> engines)
        {
            this.modes = modes;
            
            this.engines = engines;

            spriteBatch = new SpriteBatch(GraphicsDevice);

            blank = new Texture2D(GraphicsDevice, 1, 1);
            blank.SetData(new[] { Color.White });

            engine_texture = Content.Load<Texture2D>("engine");
            redline_texture = Content.Load<Texture2D>("redline");
            cross_texture = Content.Load<Texture2D>("white_arrow");
            whiteline_texture = Content.Load<Texture2D>("white_line");
            b_buttons_texture = Content.Load<Texture2D>("edit_screen4");
            tracks_texture = Content.Load<Texture2D>("race-track-icon");
            garage_texture = Content.Load<Texture2D>("Gear-icon");
            race_texture = Content.Load<Texture2D>("checkered-flag-icon");
            bg_texture = Content.Load<Texture2D>("eagle_zoom");


            newButton = new Button(GraphicsDevice, 0, (int)screen_height - (int)button_offset, 92, (int)screen_height, false);
            prevButton = new Button(GraphicsDevice, 95, (int)screen_height - (int)button_offset, 144, (int)screen_height, false);
            nextButton = new Button(GraphicsDevice, 240, (int)screen_height - (int)button_offset, 144, (int)screen_height, false);
            deleteButton = new Button(GraphicsDevice, (int)screen_width - 92, (int)screen_height - (int)button_offset, 92, (int)screen_height, false);
            // Top-row adjusters in pairs, plus at y 160 above minus at y 255, in columns for X,
            // rotation, power and Y, matching the readout columns in Draw.
            x_p_button = new Button(GraphicsDevice, 0, 160, 118, 94, false);
            x_m_button = new Button(GraphicsDevice, 0, 255, 120, 94, false);
            y_p_button = new Button(GraphicsDevice, 480 * 3 / 4, 160, 118, 94, false);
            y_m_button = new Button(GraphicsDevice, 480 * 3 / 4, 255, 120, 94, false);
            r_p_button = new Button(GraphicsDevice, 123, 160, 118, 94, false);
            r_m_button = new Button(GraphicsDevice, 123, 255, 120, 94, false);
            p_p_button = new Button(GraphicsDevice, 120 * 2, 160, 118, 94, false);
            p_m_button = new Button(GraphicsDevice, 120 * 2, 255, 120, 94, false);

            // Bottom buttons get clicks only on release; top buttons get them when a press starts
            // and are cleared on release, so they keep acting while held.
            buttons.Add(newButton);
            buttons.Add(prevButton);
            buttons.Add(nextButton);
            buttons.Add(deleteButton);
            top_buttons.Add(x_p_button);
            top_buttons.Add(x_m_button);
            top_buttons.Add(y_p_button);
            top_buttons.Add(y_m_button);
            top_buttons.Add(r_p_button);
            top_buttons.Add(r_m_button);
           
            top_buttons.Add(p_p_button);
            top_buttons.Add(p_m_button);

            cg = new Vector2(0f, -0f);
            float edit_area_bottom = screen_height - button_offset;
            float cross_size = 50;

            //  Center of graph in screen coordinates
            float cg_x = (scaled_width / 2f + cg.X) * screen_width / scaled_width;
            // With cg at the origin this reduces to the centre of a square as wide as the screen
            // resting on the button strip; for a 480-pixel-wide screen, x 240 and 240 pixels above
            // the strip.
            float cg_y = edit_area_bottom - cg.Y * screen_width / scaled_width - screen_width / 2f;
            cg_screen_pos = new Vector2(cg_x, cg_y);

            Vector2 texture_start_pos = new Vector2(cross_size / 2, cross_size / 2); // Set the origin to be in the center of the texture
            cross_texture_pos = cg_screen_pos - texture_start_pos;
            current_pos = Vector2.Zero;
            rot_angle = 0;
            momI = 4.4 * mass;

            circle_widget = new CircleWidget(GraphicsDevice, redline_texture, whiteline_texture, cg_screen_pos);
            sel_marker = new SelectionMarker(GraphicsDevice, redline_texture, whiteline_texture, cg_screen_pos);
            // Replaces the sprite batch made above, which is released; only this second one is
            // used afterwards.
            spriteBatch.Dispose();
            spriteBatch = new SpriteBatch(GraphicsDevice);
            Font1 = Content.Load<SpriteFont>("Jokerman");
            FontPos = new Vector2(10, 52);
        }

        /// <summary>
        /// True when the next pressed frame starts a new press; cleared once a press is seen,
        /// restored on release or when an engine claims the click.
        /// </summary>
        private bool can_press = true;
        private bool dragging = false;
        /// <summary>
        /// Seconds the current press has lasted; compared with 0.8 on release to tell a click from
        /// a hold.
        /// </summary>
        private double time_down = 0;
        private double momI;
        private double mass = 1000;
        private Vector2 current_pos = new Vector2(0, 0);


        public void Update(GameTime gameTime, ref Mode current_mode)
        {
            // Rebuilds used_thrust and picks cur_engine; if several engines are selected the last
            // in the list wins, and if none is, cur_engine keeps its earlier value.
            used_thrust = 0;
            foreach (Engine e in engines)
            {
                if (e.is_selected)
                {
                    cur_engine = e;
                }

                used_thrust += e.power_fraction;
            }

            MouseState m = Mouse.GetState();
            if (can_press && m.LeftButton == ButtonState.Pressed)
            {
                foreach (Engine e in engines)
                {
                    // A drag can start only by pressing inside the engine that is already
                    // selected.
                    if (e.is_inside(m) && e.is_selected)
                    {
                        dragging = true;
                        drag_origin = new Vector2(m.X, m.Y);
                    }
                }
                can_press = false;
                // Top buttons get the click only at the start of a press; their state flags are
                // read further down.
                foreach (Button button in top_buttons)
                {
                    button.process_click(m);
                }
            }

            if (m.LeftButton == ButtonState.Pressed)
            {
                if (dragging)
                {
                    // Moving the mouse 30 pixels right from the origin gives delta_x = -30.
                    delta_x = drag_origin.X - m.X; // delta_x and delta_y are for dragging!
                    delta_y = drag_origin.Y - m.Y;
                }
                else { // This is a click that is a selection, not a drag
                    foreach (Engine e in engines)
                    {
                        // Each engine is offered the press with how long it has lasted; one that
                        // reports a click becomes the sole selection.
                        bool clicked = e.process_click(m, time_down);
                        if (clicked)
                        {
                            // Reopening can_press makes the next frame treat the still-held button
                            // as a new press, so a drag on the newly selected engine can begin
                            // without releasing.
                            can_press = true;
                            foreach (Engine e2 in engines) {
                                if (e2 != e) {
                                    e2.is_selected = false;
                                }
                            }
                        }
                    }
                }
            }

            if (!can_press)
            {
                // Increase the time down until it is more than a click time
                time_down += gameTime.ElapsedGameTime.TotalSeconds;
            }

            if (!can_press && m.LeftButton == ButtonState.Released)
            {
                dragging = false; // stop dragging
                foreach (Engine e in engines)
                {
                    // Releases within 0.8 seconds of the press count as clicks and go to every
                    // engine.
                    if (time_down < 0.8) // a click
                    {
                        e.process_click(m);
                    }
                }

                // Commits the drag, scaling pixels by scaled_height / screen_height and flipping
                // Y's sign because screen Y grows downward; delta_x = -50 adds 50 * scaled_height
                // / screen_height to X.
                float t_x = cur_engine.pos.X - (float)delta_x * scaled_height / screen_height;
                float t_y = cur_engine.pos.Y + (float)delta_y * scaled_height / screen_height;
                // The move is taken only if both new coordinates lie strictly within ±max_x;
                // otherwise the engine stays put and the drag is dropped.
                if ((t_x < max_x) && (Math.Abs(t_x) < max_x) && (t_y < max_x) && (Math.Abs(t_y) < max_x))
                {
                    cur_engine.pos.X = t_x;
                    cur_engine.pos.Y = t_y;
                    cur_engine.on_position_change();
                }
                delta_x = 0;
                delta_y = 0;
                foreach (Button button in buttons)
                {
                    button.process_click(m);
                }

                can_press = true;
                time_down = 0;
            }

            if (newButton.state)
            {
                // A new engine is added only while the summed power fractions stay under 0.9; it
                // starts at the origin and takes over the selection.
                if (used_thrust < 0.9)
                {
                    Engine e = new Engine(Vector2.Zero, 0, 1f / 10, button_offset, cg);
                    foreach (Engine es in engines)
                    {
                        es.is_selected = false;
                    }

                    engines.Add(e);
                    e.is_selected = true;
                    cur_engine = e;
                }
                newButton.state = false;
            }

            // Picks the engine with the greatest X below the current X, searching up from -1.0:
            // with engines at -0.5, 0.1 and 0.4 and 0.4 selected, 0.1 wins. Equal X is skipped;
            // with no candidate the current engine is reselected.
            if (prevButton.state)
            {
                cur_engine.is_selected = false;
                int old_ind = engines.IndexOf(cur_engine);
                float old_x_val = cur_engine.pos.X;

                double new_x_val = -1.0;
                int new_ind = old_ind;
                foreach (Engine e in engines)
                {
                    double _x = e.pos.X;
                    if (_x < old_x_val)
                    {
                        if (_x > new_x_val)
                        {
                            new_x_val = _x;
                            new_ind = engines.IndexOf(e);
                        }
                    }
                }

                // Only is_selected changes here; cur_engine follows at the top of the next Update.
                engines[new_ind].is_selected = true;

                prevButton.state = false;
            }

            // Mirror of the previous search: the smallest X above the current one, searching down
            // from 1.0.
            if (nextButton.state)
            {
                cur_engine.is_selected = false;
                int old_ind = engines.IndexOf(cur_engine);
                float old_x_val = cur_engine.pos.X;

                double new_x_val = 1.0;
                int new_ind = old_ind;
                foreach (Engine e in engines)
                {
                    double _x = e.pos.X;
                    if (_x > old_x_val)
                    {
                        if (_x < new_x_val)
                        {
                            new_x_val = _x;
                            new_ind = engines.IndexOf(e);
                        }
                    }
                }

                engines[new_ind].is_selected = true;

                nextButton.state = false;
            }

            if (deleteButton.state)
            {
                // The last engine is never removed, which Draw relies on when it reads engines[0];
                // either way the first engine becomes selected.
                if (engines.Count > 1)
                    engines.Remove(cur_engine);
                engines[0].is_selected = true;
                deleteButton.state = false;
            }

            // Top-row adjusters repeat every frame while held, since their states are cleared only
            // on release; X moves by step_dist * scaled_height / screen_height per frame.
            if (x_p_button.state)
            {
                float pos_x = cur_engine.pos.X + step_dist * scaled_height / screen_height;
                if (pos_x < max_x) // Is it in bounds?
                {
                    cur_engine.pos.X = pos_x;
                    cur_engine.on_position_change();
                }
            }
            if (x_m_button.state)
            {
                float pos_x = (cur_engine.pos.X - step_dist * scaled_height / screen_height);
                if ((Math.Abs(pos_x) < max_x)) // Is it in bounds?
                {
                    cur_engine.pos.X = pos_x;
                    cur_engine.on_position_change();
                }
            }
            // Direction changes by 0.2 per frame held and is reset to 0 once it passes 360, or
            // -360 going down.
            if (r_p_button.state)
            {
                cur_engine.dir = cur_engine.dir + 0.2f;
                if (cur_engine.dir > 360)
                    cur_engine.dir = 0;
                cur_engine.on_position_change();
            }
            if (r_m_button.state)
            {
                cur_engine.dir = cur_engine.dir - 0.2f;
                if (cur_engine.dir < -360)
                    cur_engine.dir = 0;
                cur_engine.on_position_change();
            }
            // Power rises by 0.001 per frame only while the total measured at the top of this
            // Update plus the step stays under 1.
            if (p_p_button.state)
            {
                if (used_thrust + 0.001f < 1)
                {
                    cur_engine.power_fraction = cur_engine.power_fraction + 0.001f;
                    cur_engine.on_position_change();
                }
            }
            if (p_m_button.state)
            {
                // The decrease stops once power_fraction is at or below 0.1, so it can end up to
                // one 0.001 step under 0.1.
                if (cur_engine.power_fraction > 0.1)
                {
                    cur_engine.power_fraction = cur_engine.power_fraction - 0.001f;
                    cur_engine.on_position_change();
                }
            }
            if (y_p_button.state)
            {
                float pos_y = (cur_engine.pos.Y + step_dist * scaled_height / screen_height); // Is it OK in y?
                if (pos_y < max_x)
                {
                    cur_engine.pos.Y = pos_y;
                    cur_engine.on_position_change();
                }
            }
            if (y_m_button.state)
            {
                float pos_y = (cur_engine.pos.Y - step_dist * scaled_height / screen_height); // Is it OK in y?
                if (Math.Abs(pos_y) < max_x)
                {
                    cur_engine.pos.Y = pos_y;
                    cur_engine.on_position_change();
                }
            }
            if (m.LeftButton == ButtonState.Released)
            {
                foreach (Button button in top_buttons)
                {
                    button.state = false;
                }
            }
        }

        /// <summary>
        /// Ending each batch flushes it, so the readouts and engines drawn in later batches appear
        /// over the background regardless of layer depth.
        /// </summary>
        public override void Draw(GameTime gameTime, GraphicsDevice GraphicsDevice)
        {
            GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);

            spriteBatch.Draw(b_buttons_texture, Vector2.Zero, Color.White);

            spriteBatch.Draw(bg_texture, Vector2.Zero, Color.White); // Draw the bg image

            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);

            Vector2 thrust = get_current_thrust();

            // Unlike Update, the first selected engine is used, falling back to engines[0]; this
            // local shadows the cur_engine field.
            Engine cur_engine = engines[0];
            foreach (Engine e in engines) {
                if (e.is_selected == true) {
                    cur_engine = e;
                    break;
                }
            }

            Vector2 cp = Vector2.Zero;
            Vector2 used_thrust_pos = new Vector2(50, 20);
            // Unused thrust as a zero-padded percentage: used_thrust 0.58 gives 42, shown as 042,
            // and 0.95 gives 5, shown as 005.
            string used_thrust_text = ((1 - used_thrust) * 100).ToString("F0");
            if (used_thrust_text.Length == 1)
                used_thrust_text = "00" + used_thrust_text;
            else
                used_thrust_text = "0" + used_thrust_text;
            used_thrust_text = "unused thrust: " + used_thrust_text;
            // Orange while more than half a percent of thrust is unallocated, light blue once the
            // total reaches 0.995.
            if (used_thrust < 0.995f)
                c = Color.DarkOrange;
            else
                c = Color.LightBlue;
            spriteBatch.DrawString(Font1, used_thrust_text, used_thrust_pos, c, 0, cp, 0.5f, SpriteEffects.None, 0.5f);

            // setOutput fills the shared s and c, so it must run just before each DrawString using
            // them; positions show times 100, rotation in degrees, power as a percentage of
            // max_power.
            setOutput(cur_engine.pos.X * 100);
            spriteBatch.DrawString(Font1, s, FontPos, c, 0, cp, 0.8f, SpriteEffects.None, 0.5f);

            setOutput(cur_engine.pos.Y * 100);
            Vector2 column_offset = new Vector2(120, 0);
            spriteBatch.DrawString(Font1, s, FontPos + 3 * column_offset, c, 0, cp, 0.8f, SpriteEffects.None, 0.5f);

            setOutput(cur_engine.get_rot_angle() * 180 / Math.PI);
            spriteBatch.DrawString(Font1, s, FontPos + column_offset, c, 0, cp, 0.8f, SpriteEffects.None, 0.5f);


            double power_fraction = cur_engine.power / cur_engine.max_power * 100;
            setOutput(power_fraction);
            spriteBatch.DrawString(Font1, s, FontPos + 2*column_offset, Color.Orange, 0, cp, 0.8f, SpriteEffects.None, 0.5f);

            Vector2 engine_origin = new Vector2(45, 45);

            spriteBatch.End();

            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);

            spriteBatch.End();

            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);

            foreach (Engine e in engines) // Draw all of the engines
            {
                if (e.is_on)
                {
                    c = Color.White;
                }
                else {
                    c = Color.Black;
                }

                if (e.is_selected) {
                    Vector2 pos = e.get_screen_pos();
                    float width = sel_marker.circle_widget_width * e.scale / 2;
                    Vector2 pos_t = new Vector2(pos.X - width, pos.Y - width);
                    // Subtracting the deltas moves only the marker with the mouse (delta_x = -30
                    // shifts it 30 pixels right); the engine moves when the drag is committed on
                    // release.
                    pos_t.X = pos_t.X - (float)delta_x;
                    pos_t.Y = pos_t.Y - (float)delta_y;
                    sel_marker.Draw(spriteBatch, pos_t, e.scale);
                }

                spriteBatch.Draw(engine_texture, e.get_screen_pos(), null, c, e.get_rot_angle(), engine_origin, e.scale, SpriteEffects.None, 1.0f);
            }

            // Summed torque divided by 1000 and multiplied by 2π: a total of 500 becomes about
            // 3.14.
            double cur_torque = get_current_torque() / 1000 * 2 * Math.PI;

            // Origin at the top middle of the texture, so the cross is centred horizontally on
            // cg_screen_pos and extends downward from it.
            Vector2 cross_origin = new Vector2(cross_texture.Width / 2, 0);

            circle_widget.Draw(spriteBatch, 0, cur_torque, Vector2.Zero, thrust, 0);

            spriteBatch.Draw(cross_texture, cg_screen_pos, null, Color.White, 0, cross_origin, Vector2.One, SpriteEffects.None, 1.0f);

            spriteBatch.End();
        }

        public double get_current_torque() {
            double torque = 0;
            foreach (Engine e in engines) {
                torque += e.torque();
            }

            return torque;
        }

        /// <summary>
        /// Passes 0 in the argument that update_position fills with rot_angle.
        /// </summary>
        public Vector2 get_current_thrust() {
            double thrX = 0;
            double thrY = 0;
            
            foreach (Engine e in engines)
            {
                thrX += e.thX(0);
                thrY += e.thY(0);
            }

            return new Vector2((float)thrX, (float)thrY);
        }

        /// <summary>
        /// Recomputes the torq, thX and thY fields from all engines, using rot_angle for the thrust
        /// components.
        /// </summary>
        private void update_position(GameTime gameTime)
        {
            torq = 0;
            foreach (Engine e in engines)
            {
                torq = torq + e.torque();
            }

            thX = 0;
            thY = 0;

            foreach (Engine e in engines)
            {
                thX = thX + e.thX(rot_angle);
                thY = thY + e.thY(rot_angle);
            }
        }

        /// <summary>
        /// Returns the top-left pixel for a texture of the given size centred on a game point. With
        /// the angle fixed at 0 only the cg offset is added; game (0,0) with cg at the origin lands
        /// half a texture up and left of cg_screen_pos.
        /// </summary>
        private Vector2 toS(Vector2 game_coords, float texture_width, float texture_height)
        {
            float half_width = texture_width / 2;
            float half_height = texture_height / 2;
            Vector2 screen_pos = game_coords;
            Vector2 rotated = new Vector2();
            double angle = 0;
            rotated.X = screen_pos.X * (float)Math.Cos(angle) - screen_pos.Y * (float)Math.Sin(angle) + cg.X * game_width / 2f;
            rotated.Y = screen_pos.X * (float)Math.Sin(angle) + screen_pos.Y * (float)Math.Cos(angle) + cg.Y * game_width / 2f;
            screen_pos.X = screen_width / 2f - half_width + rotated.X * screen_width / game_width;
            screen_pos.Y = screen_height - button_offset - screen_width / 2f - half_height - rotated.Y * screen_height / game_height;
            return screen_pos;
        }

        /// <summary>
        /// Writes into the shared s and c instead of returning: |val| rounded and padded to three
        /// digits, light blue if negative, so -7.4 gives 007 in light blue.
        /// </summary>
        private void setOutput(double val)
        {
            s = Math.Abs(val).ToString("F0");
            if (s.Length == 1)
                s = "00" + s;
            if (s.Length == 2)
                s = "0" + s;
            if (val < 0)
                c = Color.LightBlue;
            else
                c = Color.Orange;
        }

        /// <summary>
        /// Drag offset in screen pixels, drag origin minus current mouse; reset to zero on release.
        /// </summary>
        private double delta_x;
        private double delta_y;
        private Vector2 drag_origin;

        private double torq;
        private double rot_angle = 0;

        private Engine cur_engine;

        /// <summary>
        /// Centre point in game coordinates, set to the origin in LoadContent; cg_screen_pos is its
        /// pixel position.
        /// </summary>
        private Vector2 cg;
        private Vector2 cg_screen_pos;
        private Vector2 cross_texture_pos;
        private Vector2 circle_widget_pos;

        private double thX = 0;
        private double thY = 0;

        private Texture2D blank;
        private Texture2D engine_texture;
        private Texture2D cross_texture;
        private Texture2D backTexture;
        private Texture2D wgt_texture;
        private Texture2D redline_texture;
        private Texture2D whiteline_texture;
        private Texture2D b_buttons_texture;
        private Texture2D tracks_texture;
        private Texture2D garage_texture;
        private Texture2D race_texture;
        private Texture2D bg_texture;

        private CircleWidget circle_widget;
        private SelectionMarker sel_marker;

        private SpriteFont Font1;
        private Vector2 FontPos;

        Color c;
        string s;
        /// <summary>
        /// Sum of all engines' power fractions, rebuilt at the start of each Update and read by
        /// Draw and the add and power buttons.
        /// </summary>
        float used_thrust;

        private SpriteBatch spriteBatch;

        private Button newButton;
        private Button nextButton;
        private Button prevButton;
        private Button deleteButton;

        private Button x_p_button;
        private Button x_m_button;
        private Button y_p_button;
        private Button y_m_button;

        private Button p_p_button;
        private Button p_m_button;
        private Button r_p_button;
        private Button r_m_button;

        private List<Engine> engines = new List<Engine>();
        private List<Button> buttons = new List<Button>();
        private List<Button> top_buttons = new List<Button>();
        private float step_dist = 0.3f;
        private float max_x = 0.72f;
        private int next_way_point_id = 1;
    }
}
