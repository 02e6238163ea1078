/*
 * Runs a race screen in which the player switches engines on and off, and the code precomputes a
 * timeline of physics states for a craft moved by the engines' summed thrust and torque. Update
 * turns mouse releases into engine toggles and button actions, then moves the playback index now
 * forward or back. It then calls update_position, which keeps game_states filled to about
 * forward_calcs (1500) states beyond now and copies the engine settings stored at now back onto
 * the engines. Draw reads game_states[now] for the camera, waypoints, trajectory arrows, engine
 * colours and gauges. LoadContent must run before Update and Draw, because it creates the
 * textures, the buttons and the first state; cycle_track and reset rebuild the waypoints and the
 * timeline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MyFirstGame
{
    internal class RaceMode : Mode
    {
        /// <summary>
        /// Playback states read by Update: FORWARD advances now by one per Update, REVERSE moves it
        /// back one while now &gt; 0, STEPFORWARD advances and counts down remaining_forward_steps,
        /// and STOPPED or INIT leave now unchanged.
        /// </summary>
        enum status_value { INIT, FINISHED, STOPPED, FORWARD, REVERSE, STEPFORWARD, STEPBACK };
        status_value status;
        /// <summary>
        /// Moment of inertia that turns summed engine torque into angular acceleration; LoadContent
        /// sets it to 4.4 * mass, which is 4400 with mass 1000.
        /// </summary>
        double momI;

        /// <summary>
        /// It stores the shared mode, engine and high-score lists, loads every texture and the
        /// font, places the buttons, and seeds game_states with one resting state. It then loads
        /// the first track.
        /// </summary>
        public void LoadContent(GraphicsDevice GraphicsDevice,
                Microsoft.Xna.Framework.Content.ContentManager Content,
                List<Mode> modes, List<Engine> engines, List<int> high_scores)
        {
            this.modes = modes;
            this.engines = engines;
            this.high_scores = high_scores;

            spriteBatch = new SpriteBatch(GraphicsDevice);
            blank = new Texture2D(GraphicsDevice, 1, 1);

            blank.SetData(new[] { Color.White });
            engine_texture = Content.Load<Texture2D>("engine");
            arrow_texture = Content.Load<Texture2D>("arrow");
            cross_texture = Content.Load<Texture2D>("white_arrow");
            redline_texture = Content.Load<Texture2D>("redline");
            whiteline_texture = Content.Load<Texture2D>("white_line");
            b_buttons_texture = Content.Load<Texture2D>("race_mode_bar");
            way_point_texture = Content.Load<Texture2D>("way_point");
            way_point_cleared_texture = Content.Load<Texture2D>("way_point_cleared");
            tracks_texture = Content.Load<Texture2D>("race-track-icon");
            garage_texture = Content.Load<Texture2D>("Gear-icon");
            title_texture = Content.Load<Texture2D>("title9");
            bg_texture = Content.Load<Texture2D>("eagle_zoom");

            // The four playback buttons share the top edge screen_height - button_offset, just
            // below the area that toS maps the world into.
            backButton = new Button(GraphicsDevice, 0, (int)screen_height - (int)button_offset,
                                    92, (int)screen_height, false);

            stepBackButton = new Button(GraphicsDevice, 95, (int)screen_height - (int)button_offset,
                                    144, (int)screen_height, false);
            pauseButton = new Button(GraphicsDevice, 240, (int)screen_height - (int)button_offset,
                                    144, (int)screen_height, false);
            forwardButton = new Button(GraphicsDevice, (int)screen_width - 92,
                                          (int)screen_height - (int)button_offset, 92,
                                          (int)screen_height, false);

            garage_button = new Button(GraphicsDevice, 66,
                                         60, 64, 64, false);
            garage_button.state = false;
            tracks_button = new Button(GraphicsDevice, 350,
                                         60, 64, 64, false);



            // Every button in this list receives each mouse release in Update, which then reads
            // and clears each one's state flag.
            buttons.Add(backButton);
            buttons.Add(stepBackButton);
            buttons.Add(pauseButton);
            buttons.Add(forwardButton);
            buttons.Add(tracks_button);
            buttons.Add(garage_button);

            double edit_area_bottom = screen_height - button_offset;
            float cross_size = 50;

            // Screen point of the craft's reference. With cg at zero, this is x = screen_width / 2
            // and y = screen_height - button_offset - screen_width / 2. That is the same anchor
            // toS uses for game_states[now].pos, so the cross stays on the craft.
            float cg_x = (float)((scaled_width / 2.0 + cg.X)
                                    * screen_width / scaled_width);
            float cg_y = (float)(edit_area_bottom - cg.Y * screen_width / scaled_width
                                - screen_width / 2.0);

            cg_screen_pos = new Vector2(cg_x, cg_y);

            Vector2 center = new Vector2(cross_size / 2, cross_size / 2);
            cross_texture_pos = cg_screen_pos - center;

            current_pos = new Vector2(0f, 0f);

            rot_angle = 0.0;

            // State 0 of the timeline is at rest at the origin with every engine off;
            // update_position simulates forward from it, and backButton rewinds to it.
            GameState gs = new GameState();
            gs.pos = current_pos;
            gs.rot_angle = rot_angle;
            gs.rot_speed = rot_speed;
            gs.speed = speed;
            // gs.engines holds one flag per engine, read by position in Update and Draw, so its
            // length must match engines.Count.
            for (int i = 0; i < engines.Count(); i++)
            {
                gs.engines.Add(false);
            }
            game_states.Add(gs);

            momI = 4.4 * mass;

            circle_widget = new CircleWidget(GraphicsDevice, redline_texture,
                                              whiteline_texture, cg_screen_pos);




            spriteBatch.Dispose();
            spriteBatch = new SpriteBatch(GraphicsDevice);
            Font1 = Content.Load<SpriteFont>("Jokerman");
            FontPos = new Vector2(200.0f, 20.0f);
            status = status_value.INIT;
            // current_track_id starts at -1, so this first call selects track 0; new GameTime()
            // reports zero elapsed time, so track_change_time starts at 0.
            cycle_track(new GameTime());
        }
        /// <summary>
        /// Called once per frame. It handles input, changes status, moves now, and then calls
        /// update_position. current_mode is replaced with modes[1] when the garage button fires.
        /// </summary>
        public void Update(GameTime gameTime, ref Mode current_mode)
        {
            // The gold best-score display lasts 4 seconds after the last track change or new
            // record.
            if (recently_cycled_track)
            {
                if (gameTime.TotalGameTime.TotalSeconds - track_change_time > 4)
                {
                    recently_cycled_track = false;
                }
            }
            MouseState mouse = Mouse.GetState();

            // Clicks act on release. A press clears can_press, and the next frame with the button
            // released dispatches the click once and sets can_press again, so a held button does
            // not repeat the action.
            if ((can_press == true) && (mouse.LeftButton == ButtonState.Pressed))
            {
                can_press = false;

            }
            if ((can_press == false) && (mouse.LeftButton == ButtonState.Released))
            {
                foreach (Engine e in engines)
                {
                    {
                        // A true result means this engine was toggled. The new setting is written
                        // into the state at now and every later state is dropped, so
                        // update_position re-simulates the future with it. A toggle during REVERSE
                        // also stops playback.
                        Boolean ret_val = e.process_click(mouse);
                        if (ret_val == true)
                        {
                            if (status == status_value.REVERSE)
                            {
                                status = status_value.STOPPED;
                            }
                            game_states[now].engines[engines.IndexOf(e)] = e.is_on;
                            if (now < game_states.Count() - 1)
                            {
                                game_states.RemoveRange(now + 1, (game_states.Count() - now - 1));
                            }
                        }
                    }
                }
                foreach (Button b in buttons)
                {
                    b.process_click(mouse);
                }
                can_press = true;
            }
            // Step-back toggles between REVERSE and STOPPED: it starts reversing from STOPPED,
            // INIT or FORWARD and stops from any other status. Button flags are cleared after use
            // so each click acts once.
            if (stepBackButton.state)
            {
                if ((status == status_value.STOPPED) ||
                    (status == status_value.INIT) ||
                    (status == status_value.FORWARD))
                {
                    status = status_value.REVERSE;
                }
                else
                {
                    status = status_value.STOPPED;
                }
                stepBackButton.state = false;

            }

            // Pause toggles forward playback. Starting is skipped when the state at now has
            // cleared every waypoint (next_way_point_id equals way_points.Count), and status then
            // stays as it was.
            if (pauseButton.state)
            {
                if ((status == status_value.STOPPED) ||
                    (status == status_value.INIT) ||
                    (status == status_value.REVERSE))
                {
                    if (game_states[now].next_way_point_id != way_points.Count)
                    {
                        status = status_value.FORWARD;
                    }
                }
                else
                {
                    status = status_value.STOPPED;
                }
                pauseButton.state = false;
            }
            // Forward stops playback and drops every state after now, so the next update_position
            // rebuilds the projected path from the current state and engines. When now is already
            // the last index, the range is 0 and nothing is removed.
            if (forwardButton.state)
            {
                status = status_value.STOPPED;
                forwardButton.state = false;
                int range = (game_states.Count() - 1) - now;
                game_states.RemoveRange(now + 1, range);

            }
            // Back rewinds to state 0 and keeps only that state. It re-activates every waypoint
            // and restores each engine's setting from state 0, so update_position re-simulates the
            // whole run from the start.
            if (backButton.state)
            {
                current_pos = new Vector2(0f, 0f);
                rot_angle = 0.0;
                rot_speed = 0.0;
                speed = new Vector2(0f, 0f);

                now = 0;
                game_states.RemoveRange(1, (game_states.Count() - 1));
                status = status_value.STOPPED;
                foreach (WayPoint wp in way_points)
                {
                    wp.activated = true;
                }

                foreach (Engine e in engines)
                {
                    e.is_on = game_states[0].engines[engines.IndexOf(e)];
                }

                backButton.state = false;
                next_way_point_id = 1;
            }
            // Switching track and going to the garage both end with reset, which discards the
            // timeline and turns every engine off.
            if (tracks_button.state == true)
            {
                cycle_track(gameTime);
                tracks_button.state = false;
                reset();
            }
            if (garage_button.state == true)
            {
                // Control passes to modes[1] through the ref parameter, with only engine 0 left
                // selected.
                current_mode = modes[1];
                garage_button.state = false;
                foreach (Engine e in engines)
                {
                    e.is_selected = false;
                }
                engines[0].is_selected = true;
                reset();
            }
            // now moves by at most one step per Update, and reversing stops at 0.
            if (status == status_value.FORWARD)
            {
                now++;
            }
            if (status == status_value.STEPFORWARD)
            {
                now++;
                remaining_forward_steps--;
                if (remaining_forward_steps == 0) status = status_value.STOPPED;

            }
            else if ((status == status_value.REVERSE) && (now > 0))
            {
                now--;
            }
            // Runs every frame, including while stopped. This keeps the timeline at least
            // forward_calcs states ahead of now before Draw reads game_states[now].
            update_position(gameTime);
        }

        /// <summary>
        /// Draws in layers, each in its own sprite batch pass: background, then waypoints and the
        /// lines between them, then trajectory arrows, then engines, gauges, cross and counter, and
        /// finally the title or footer overlay. Per-run values come from game_states[now], so the
        /// picture follows playback rather than the live fields.
        /// </summary>
        public override void Draw(GameTime gameTime, GraphicsDevice GraphicsDevice)
        {
            GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            spriteBatch.Draw(bg_texture, new
                Vector2(0.0f, 0.0f), Color.White);
            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            Vector2 current_thrust = get_current_thrust();
            Vector2 ZERO = new Vector2(0f, 0f);

            FontPos.X = 162;
            FontPos.Y = 5;
            Vector2 engine_origin = new Vector2(45.0f, 45.0f);

            int i = 0;
            WayPoint lp = null;
            // Waypoints with an index below the state's next_way_point_id are drawn as cleared.
            // Every waypoint after the first also gets a line from the previous one, mapped with a
            // 1 by 1 size so it joins their points.
            foreach (WayPoint wp in way_points)
            {
                if (way_points.IndexOf(wp) >= game_states[now].next_way_point_id)
                {
                    spriteBatch.Draw(way_point_texture, toS(wp.pos, 50, 50),
                                 Color.White * 0.9f);
                }
                else
                {
                    spriteBatch.Draw(way_point_cleared_texture, toS(wp.pos, 50, 50),
                                 Color.White * 0.9f);
                }
                if (lp != null)
                {

                    DrawLine(spriteBatch, blank, 14, new Color(12, 12, 56, 255),
                                        point1: toS(lp.pos, 1, 1),
                                        point2: toS(wp.pos, 1, 1));
                }
                lp = wp;
            }
            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Immediate,
                                            BlendState.AlphaBlend);

            // One arrow is drawn at every arrow_interval-th state, rotated by that state's angle.
            // States before now are dark gray, states below Count - forward_calcs are mid gray,
            // and the newest forward_calcs are white. Example: with now = 300 and 1802 states,
            // arrows 0, 140 and 280 are dark, and 420 through 1800 are white because they are at
            // or above 302.
            Vector2 arrow_scale = new Vector2(30.0f, 0.70f);
            i = 0;
            while (i < game_states.Count)
            {
                Color c;
                if (i < (now))
                {
                    c = new Color(55, 55, 55, 255);
                }
                else
                {
                    if (i < game_states.Count - forward_calcs)
                    {
                        c = new Color(125, 125, 125, 255);
                    }
                    else c = Color.White;

                }

                spriteBatch.Draw(arrow_texture, toS(game_states[i].pos, 0, 0),
                    null, c,
                        (float)game_states[i].rot_angle, arrow_scale, Vector2.One, SpriteEffects.None,
                          0.0f);
                i = i + arrow_interval;
            }
            spriteBatch.End();

            spriteBatch.Begin(SpriteSortMode.Immediate,
                              BlendState.AlphaBlend);

            spriteBatch.Draw(garage_texture, garage_button.get_pos(),
                            Color.White);
            spriteBatch.Draw(tracks_texture, tracks_button.get_pos(),
                            Color.White);

            i = 0;
            foreach (Engine e in engines)
            {
                Color c;
                // Engines are coloured from the flag stored at now rather than from is_on, so
                // playback shows what was recorded at that step.
                if (game_states[now].engines[i])
                {
                    c = Color.White;
                }
                else
                {
                    c = Color.Black;
                }
                spriteBatch.Draw(engine_texture, e.get_screen_pos(),
                        null, c, e.get_rot_angle(), engine_origin, e.scale,
                           SpriteEffects.None, 1);
                i++;
            }
            // Gauge inputs: w is the angular speed at now divided by 0.25, so 0.5 gives 2.
            // torque_meter maps live total torque to an angle of one full turn per 1000, so 500
            // gives π.
            double w = game_states[now].rot_speed / 0.25;
            double torque_meter = (get_current_torque() / 1000) *
                                  (2 * Math.PI);
            Vector2 cross_origin = new Vector2(cross_texture.Width / 2, 0);

            circle_widget.Draw(spriteBatch, w,
                               torque_meter, game_states[now].speed, current_thrust, (float)game_states[now].rot_angle);
            // The cross turns with the state's angle around the top centre of its texture, at the
            // fixed screen point where the camera keeps the craft.
            spriteBatch.Draw(cross_texture, cg_screen_pos,
                null, Color.White, (float)game_states[now].rot_angle,
                        cross_origin, Vector2.One,
                SpriteEffects.None, 1);
            Vector2 button_pos = new Vector2(0, 716.0f);

            spriteBatch.Draw(b_buttons_texture, button_pos, Color.White);


            string pos_text;
            Color pos_color;

            // During the track-change window, the counter shows the track's best step count in
            // gold, plus the banner if a record was just set. Afterwards it shows now, the steps
            // elapsed, in orange, and clears recent_record so the banner appears only once.
            if (recently_cycled_track)
            {
                pos_text = Convert.ToString(high_scores[current_track_id]);
                pos_color = Color.Gold;
                if (recent_record)
                {
                    Vector2 new_record_pos = new Vector2(28, 160);
                    spriteBatch.DrawString(Font1, "New Record!!!",
                   new_record_pos, Color.Gold, 0.0f, ZERO, 1.0f, SpriteEffects.None, 0.5f);
                }
            }
            else
            {
                pos_text = Convert.ToString(now);
                pos_color = Color.Orange;
                if (recent_record)
                {
                    recent_record = false;
                }
            }
            // Left-pads to four digits, so 7 becomes 0007 and 42 becomes 0042; values with four or
            // more digits are shown unchanged.
            if (pos_text.Length == 1) pos_text = "000" + pos_text;
            if (pos_text.Length == 2) pos_text = "00" + pos_text;
            if (pos_text.Length == 3) pos_text = "0" + pos_text;

            spriteBatch.DrawString(Font1, pos_text,
                   FontPos, pos_color, 0.0f, ZERO, 1.0f, SpriteEffects.None, 0.5f);
            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Immediate,
                              BlendState.AlphaBlend);

            // For the first 8 seconds of game time, the title image covers the screen. The
            // track-change window is refreshed every frame, so the best score stays visible for 4
            // seconds after the title goes. From 8 to 15 seconds, a small gold footer line is
            // drawn instead.
            if (gameTime.TotalGameTime.TotalSeconds < 8)
            {

                spriteBatch.Draw(title_texture, new
                Vector2(0.0f, 0.0f), Color.White);
                recently_cycled_track = true;
                track_change_time = gameTime.TotalGameTime.TotalSeconds;
            }
            else if (gameTime.TotalGameTime.TotalSeconds < 15)
            {
                FontPos.X = 48;
                FontPos.Y = 668;
                spriteBatch.DrawString(Font1, "visit us at www.play-racing.example",
                FontPos, Color.Gold, 0.0f, ZERO, 0.50f, SpriteEffects.None,
                            0.1f);

            }

            spriteBatch.End();
        }

        /// <summary>
        /// Sums the torque of the engines as they are set now, not as recorded in a state; an empty
        /// engine list gives 0.
        /// </summary>
        public double get_current_torque()
        {
            double torque_sum = 0.0;
            foreach(Engine e in engines)
            {
                torque_sum += e.torque();
            }
            return torque_sum;
        }

        /// <summary>
        /// Sums each engine's thrust components for the craft's angle at now, giving the vector
        /// shown on the circle widget.
        /// </summary>
        public Vector2 get_current_thrust()
        {
            double my_thX = 0.0;
            double my_thY = 0.0;
            
            foreach (Engine e in engines)
            {
                my_thX += e.thX(game_states[now].rot_angle);
                my_thY += e.thY(game_states[now].rot_angle);
            }
            return new Vector2((float)my_thX, (float)my_thY);

        }



        /// <summary>
        /// Grows game_states to at least now + forward_calcs + 2 states, so with now = 0 it builds
        /// indexes up to 1501. Each new state is one Euler step from the last: thrust over mass,
        /// times linear_factor, is added to speed; speed times linear_factor moves the position;
        /// and torque over momI changes the spin the same way. It then checks for a finished run at
        /// now and replays the engine flags stored at now.
        /// </summary>
        void update_position(GameTime gameTime)
        {
            // Torque is summed once from the live settings and used for every step built in this
            // call. Thrust is recomputed per step because it depends on that step's angle.
            torq = 0.0;
            foreach(Engine e in engines)
            {
                torq += e.torque();
            }
            
            // Adds nothing when the timeline is already long enough; after FORWARD moves now by
            // one, exactly one state is added.
            while(game_states.Count - 2 < forward_calcs + now)
            {	
            int c = game_states.Count;
            time_w = c;
            thX = 0.0;
            thY = 0.0;
            foreach(Engine e in engines)
            {
                thX += e.thX(game_states[c - 1].rot_angle);
                thY += e.thY(game_states[c - 1].rot_angle);                
            }

            // Fixed step of about 1/60, applied to speed, position and angle. Example: thX = 1000
            // with mass 1000 adds 0.01666 to speed.X per step.
            double linear_factor = 0.01666;

            double x_acc = thX/mass * linear_factor;
            double y_acc = thY/mass * linear_factor;

            GameState gs = new GameState();
            // Positive torque lowers rot_speed: with torq = 4400 and momI = 4400, each step
            // subtracts 0.01666.
            gs.rot_speed = game_states[c - 1].rot_speed - (torq / momI) * linear_factor;

            gs.speed.X = game_states[c - 1].speed.X + (float)x_acc;
            gs.speed.Y = game_states[c - 1].speed.Y + (float)y_acc;
            // Position uses the speed already updated in this step, so a step's acceleration moves
            // the craft in that same step.
            gs.pos = game_states[c - 1].pos + gs.speed * (float)linear_factor;
				
            gs.rot_angle = game_states[c - 1].rot_angle + gs.rot_speed * (float)linear_factor;
            gs.torq = torq;
            gs.thX = thX;
            gs.thY = thY;

            // Only the next uncleared waypoint is tested, so waypoints must be reached in order. A
            // hit advances the index by one, and it never passes way_points.Count.
            int waypoint_index = game_states[c - 1].next_way_point_id; 

            if((waypoint_index < way_points.Count) && 
                    way_points[waypoint_index].check_collision(gs.pos))
            {
                if(game_states[c-1].next_way_point_id < way_points.Count)
                {
                    gs.next_way_point_id = game_states[c - 1].next_way_point_id + 1;
                }
                else
                {
                    gs.next_way_point_id = game_states[c - 1].next_way_point_id;
                }
            }
            else
            {
                gs.next_way_point_id = game_states[c - 1].next_way_point_id;
            }
            // Each state records the live engine settings; Draw and the replay below read them
            // back by index.
            int it = 0; 
            while(it < engines.Count())
			{
				gs.engines.Add(engines[it].is_on);
				it++;
			}                

			game_states.Add(gs);
			// Keeps the live rot_angle and current_pos fields equal to the state at now.
			rot_angle = game_states[now].rot_angle;
			current_pos = game_states[now].pos;
            }

            // The run is over once the state at now has cleared every waypoint, and playback
            // stops. If now, the steps taken, is lower than the stored best for this track, it
            // becomes the new best, and the gold counter and banner show for 4 seconds.
            if(game_states[now].next_way_point_id == way_points.Count)
            {
            status = status_value.STOPPED;
            if(now < high_scores[current_track_id])
            {
                high_scores[current_track_id] = now;
                recently_cycled_track = true;
                track_change_time = gameTime.TotalGameTime.TotalSeconds;
                recent_record=true;
            }
            }
            // Replays the settings recorded at now onto the engines, so moving now back or forth
            // restores the configuration used at that step. The next call's torque and thrust
            // start from these settings.
            foreach(Engine e in engines)
            {
                int i = engines.IndexOf(e);

			    e.is_on = game_states[now].engines[i];
            }
        }

        /// <summary>
        /// Maps a world position to the screen top-left of a texture of the given size, centred on
        /// that point, with the camera fixed on the craft at now. Relative x is scaled by
        /// screen_width / game_width about the screen centre. Relative y is scaled by screen_height
        /// / game_height upward from screen_height - button_offset - screen_width / 2. Example:
        /// with cg at zero, the craft's own position and a 50 by 50 texture give x = screen_width /
        /// 2 - 25. The angle is 0, so the view never turns.
        /// </summary>
        Vector2 toS(Vector2 game_coords, 
                          float texture_width, float texture_height)
        {
            float x_offset = texture_width/2;
            float y_offset = texture_height/2;
        
            Vector2 rel_pos = new Vector2(0f, 0f);
            Vector2 temp = new Vector2(0f, 0f);

            rel_pos = game_coords - game_states[now].pos;

            double angle = 0.0;
            temp.X = (float)(rel_pos.X * Math.Cos(angle) - rel_pos.Y * Math.Sin(angle) + cg.X * game_width/2);
            temp.Y = (float)(rel_pos.X * Math.Sin(angle) + rel_pos.Y * Math.Cos(angle) + cg.Y * game_width/2);
            rel_pos.X = screen_width/2 - x_offset + temp.X * screen_width/ game_width;
            rel_pos.Y =  screen_height - button_offset - screen_width/2
                                  - y_offset - temp.Y * screen_height/ game_height;
            return rel_pos;
        }


        /// <summary>
        /// Moves to the next of 8 tracks, wrapping from 7 back to 0, and replaces the waypoint
        /// list. It also opens the 4 second window in which the counter shows that track's best.
        /// The timeline is left alone, so the tracks button in Update follows this call with reset.
        /// </summary>
        void cycle_track(GameTime gameTime)
        {
            int num_tracks = 8;
            
            if (current_track_id < (num_tracks - 1))
            {
                current_track_id++;
            }
            else current_track_id = 0;
            recently_cycled_track = true;
            track_change_time = gameTime.TotalGameTime.TotalSeconds;


            way_points.Clear();

            Vector2 wp = new Vector2(0f, 0f);

            // Each track starts with a waypoint at the origin, where state 0 places the craft,
            // with its activated flag cleared; the points after it form the ordered course.
            if (current_track_id == 0)
            {
                wp.X = 0;
                wp.Y = 0;
                way_points.Add(new WayPoint(wp));
                way_points[0].activated = false;
                wp.X = 0;
                wp.Y = 20;
                way_points.Add(new WayPoint(wp));

                wp.X = 20;
                wp.Y = 40;
                way_points.Add(new WayPoint(wp));

            }
            else if (current_track_id == 1)
            {
                wp.X = 0f;
                wp.Y = 0f;
                way_points.Add(new WayPoint(wp));
                way_points[0].activated = false;

                wp.X = 0f;
                wp.Y = 20f;
                way_points.Add(new WayPoint(wp));

                wp.X = -20f;
                wp.Y = 20f;
                way_points.Add(new WayPoint(wp));

            }
            else if (current_track_id == 2)
            {
                wp.X = 0f;
                wp.Y = 0f;
                way_points.Add(new WayPoint(wp));
                way_points[0].activated = false;

                wp.X = -5f;
                wp.Y = 20f;
                way_points.Add(new WayPoint(wp));

                wp.X = -10f;
                wp.Y = 0f;
                way_points.Add(new WayPoint(wp));

            }
            else if (current_track_id == 3)
            {
                wp.X = 0f;
                wp.Y = 0f;
                way_points.Add(new WayPoint(wp));
                way_points[0].activated = false;

                wp.X = 0f;
                wp.Y = 20f;
                way_points.Add(new WayPoint(wp));

                wp.X = -20f;
                wp.Y = 20f;
                way_points.Add(new WayPoint(wp));

                wp.X = -20f;
                wp.Y = 0f;
                way_points.Add(new WayPoint(wp));

            }
            else if (current_track_id == 4)
            {
                wp.X = 0f;
                wp.Y = 0f;
                way_points.Add(new WayPoint(wp));
                way_points[0].activated = false;

                wp.X = 0f;
                wp.Y = 20f;
                way_points.Add(new WayPoint(wp));

                wp.X = 20f;
                wp.Y = 40f;
                way_points.Add(new WayPoint(wp));

                wp.X = 20f;
                wp.Y = 60f;
                way_points.Add(new WayPoint(wp));

            }
            else if (current_track_id == 5)
            {
                wp.X = 0f;
                wp.Y = 0f;
                way_points.Add(new WayPoint(wp));
                way_points[0].activated = false;

                wp.X = 0f;
                wp.Y = 20f;
                way_points.Add(new WayPoint(wp));

                wp.X = -20f;
                wp.Y = 20f;
                way_points.Add(new WayPoint(wp));

                wp.X = -20f;
                wp.Y = 40f;
                way_points.Add(new WayPoint(wp));

            }
            else if (current_track_id == 6)
            {
                wp.X = 0f;
                wp.Y = 0f;
                way_points.Add(new WayPoint(wp));
                way_points[0].activated = false;

                wp.X = 0f;
                wp.Y = 20f;
                way_points.Add(new WayPoint(wp));

                wp.X = -20f;
                wp.Y = 20f;
                way_points.Add(new WayPoint(wp));

                wp.X = -40f;
                wp.Y = 0f;
                way_points.Add(new WayPoint(wp));

                wp.X = -40f;
                wp.Y = -20f;
                way_points.Add(new WayPoint(wp));
            }
            else if (current_track_id == 7)
            {
                wp.X = 0f;
                wp.Y = 0f;
                way_points.Add(new WayPoint(wp));
                way_points[0].activated = false;

                wp.X = 0f;
                wp.Y = 20f;
                way_points.Add(new WayPoint(wp));

                wp.X = 20f;
                wp.Y = 40f;
                way_points.Add(new WayPoint(wp));

                wp.X = 40f;
                wp.Y = 40f;
                way_points.Add(new WayPoint(wp));

                wp.X = 40f;
                wp.Y = 20f;
                way_points.Add(new WayPoint(wp));
            }
        }


        /// <summary>
        /// Starts a fresh run on the current track. The timeline is cleared and replaced by one
        /// resting state with every engine off, whereas backButton keeps the engine flags of state
        /// 0. The next update_position rebuilds the projected path.
        /// </summary>
        public void reset()
        {
            current_pos = new Vector2(0f, 0f);
            rot_angle = 0.0;
            rot_speed = 0.0;
            speed = new Vector2(0f, 0f);

            now = 0;
            game_states.Clear();
            status = status_value.STOPPED;


            foreach (WayPoint wp in way_points)
            {
                wp.activated = true;
            }

            foreach (Engine e in engines)
            {
                e.is_on = false;
            }

            backButton.state = false;
            next_way_point_id = 1;

            GameState gs = new GameState();
            gs.pos = current_pos;
            gs.rot_angle = rot_angle;
            gs.rot_speed = rot_speed;
            gs.speed = speed;
            for (int i = 0; i < engines.Count(); i++)
            {
                gs.engines.Add(false);
            }
            game_states.Add(gs);

        }
        /// <summary>
        /// Mouse edge flag: true while waiting for a press, false between a press and its release.
        /// </summary>
        bool can_press = true;
        int next_way_point_id = 1;
        /// <summary>
        /// Starts at -1 so the first cycle_track selects track 0; it also indexes high_scores.
        /// </summary>
        int current_track_id = -1;
        bool engine_flipped = true;

        /// <summary>
        /// Divides thrust in update_position and scales momI.
        /// </summary>
        double mass = 1000;
        Vector2 speed = new Vector2(0f, 0f);
        double rot_angle = 0.0;
        double rot_speed = 0.0;
        Vector2 current_pos;

        double torq = 0.0;
        double thX = 0.0;
        double thY = 0.0;
        int time_w;

        /// <summary>
        /// Draw shows one trajectory arrow per this many states.
        /// </summary>
        int arrow_interval = 140;
        /// <summary>
        /// Number of states update_position keeps simulated beyond now; it is also how many of the
        /// newest states Draw paints white.
        /// </summary>
        int forward_calcs = 1500;

        /// <summary>
        /// Index into game_states of the state being shown and replayed; it doubles as the step
        /// count used as the race score.
        /// </summary>
        int now = 0;
        int remaining_forward_steps = 0;
        Vector2 cg;
        Vector2 cg_screen_pos;
        Vector2 cross_texture_pos;
        Vector2 circle_widget_pos;
        List<WayPoint> way_points = new List<WayPoint>();


        List<Button> buttons = new List<Button>();
        /// <summary>
        /// Timeline of simulated states with index 0 as the start. It must never be empty, because
        /// Update and Draw read game_states[now].
        /// </summary>
        List<GameState> game_states = new List<GameState>();

        Texture2D blank;

        SpriteFont Font1;
        Vector2 FontPos;
        Texture2D engine_texture;
        Texture2D way_point_texture;
        Texture2D way_point_cleared_texture;
        Texture2D arrow_texture;
        Texture2D cross_texture;
        Texture2D backTexture;
        Texture2D wgt_texture;
        Texture2D redline_texture;
        Texture2D whiteline_texture;
        Texture2D b_buttons_texture;
        Texture2D tracks_texture;
        Texture2D garage_texture;
        Texture2D title_texture;
        Texture2D bg_texture;

        CircleWidget circle_widget;
        SpriteBatch spriteBatch;

        Button backButton;
        Button forwardButton;
        Button pauseButton;
        Button stepBackButton;
        Button tracks_button;
        Button garage_button;

        /// <summary>
        /// True while the counter shows the track's best score; Update clears it 4 seconds after
        /// track_change_time.
        /// </summary>
        bool recently_cycled_track = true;
        double track_change_time;

        /// <summary>
        /// Set on a new best. It shows the banner during the current track-change window, and Draw
        /// clears it once that window ends.
        /// </summary>
        bool recent_record = false;
    }
}
