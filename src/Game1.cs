#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using System.IO.IsolatedStorage;
using System.IO;
using System.Globalization;
#endregion

namespace MyFirstGame
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;

        private RaceMode race_mode;
        private GarageMode garage_mode;

        private List<Mode> modes = new List<Mode>();

        private List<Engine> engines = new List<Engine>();

        private List<int> high_scores = new List<int>();
        private String SAVEFILENAME = "rrally_save.txt";

        private Mode current_mode;
        private Mode last_current_mode;

        public float button_offset = 40f;

        private bool esc_down = false;
        private bool back_down = false;

        /// <summary>
        /// The first branch always runs because bSuccess starts false, so the mode is set windowed
        /// when it fits the current desktop; otherwise nothing changes and false is returned.
        /// </summary>
        private bool InitGraphicsMode(int iWidth, int iHeight)
        {
            bool bSuccess = false;
            // Can have a look at the user's adapter and see what cool modes it
            // supports.
            if (bSuccess == false)
            {
                if (iWidth <= GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width
                              && iHeight <= GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height)
                {
                    graphics.PreferredBackBufferWidth = iWidth;
                    graphics.PreferredBackBufferHeight = iHeight;
                    graphics.IsFullScreen = bSuccess;
                    graphics.ApplyChanges();
                    return true;
                }
            }
            else
            {
                // Just go through a list of supported modes and pick the
                // first one that looks good.
                foreach (var dm in GraphicsAdapter.DefaultAdapter.SupportedDisplayModes)
                {
                    if ((dm.Width == iWidth) && (dm.Height == iHeight))
                    {
                        graphics.PreferredBackBufferWidth = iWidth;
                        graphics.PreferredBackBufferHeight = iHeight;
                        graphics.IsFullScreen = bSuccess;
                        graphics.ApplyChanges();
                        return true;
                    }
                }
            }
            return false;
        }
        

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            this.IsMouseVisible = true;
            
            
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // A portrait 480 by 800 window, matching the screen size assumed in Mode.
            InitGraphicsMode(480, 800);
            IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication();
            Vector2 cg = new Vector2(0.0f, -0.0f);

            // Any failure to open or parse the save, including a missing file, falls back to the
            // default layout and scores.
            try
            {
                // Reads the same path that save writes: an engine count, one "x,y,dir,power" line
                // per engine, then eight high scores.
                using (IsolatedStorageFileStream load_file = new IsolatedStorageFileStream("RocketRally\\save.txt",
                                                          FileMode.Open, storage))
                {
                    using (StreamReader load_file_reader = new StreamReader(load_file))
                    {
                        // The high scores are read only after exactly num_engines engine lines.
                        int num_engines = Convert.ToInt32(load_file_reader.ReadLine());
                        for (int i = 0; i < num_engines; i++)
                        {
                            String engine_str = load_file_reader.ReadLine();
                            String[] engine_params = engine_str.Split(new char[] { ',' });
                            Vector2 pos = new Vector2((float)(Convert.ToDouble(engine_params[0], CultureInfo.InvariantCulture)), 
                                                      (float)(Convert.ToDouble(engine_params[1], CultureInfo.InvariantCulture)));
                            float dir = (float)(Convert.ToDouble(engine_params[2], CultureInfo.InvariantCulture));
                            float power_fraction = (float)(Convert.ToDouble(engine_params[3], CultureInfo.InvariantCulture));
                            Engine engine = new Engine(pos,
                                                      dir,
                                                      power_fraction,
                                                      button_offset,
                                                      cg);
                            this.engines.Add(engine);
                        }
                        for (int i = 0; i < 8; i++)
                        {
                            high_scores.Add(Convert.ToInt32(load_file_reader.ReadLine()));
                        }
                    }
                }
            }
            catch
            {
                // Drops what was read before the failure, so the defaults are not added on top.
                engines.Clear();
                high_scores.Clear();
                // Default layout: two engines at dir 0 and power 0.3, then a pair at dir -90 and
                // 90 with power 0.2; only the last X and Y set before each Add take effect.
                Vector2 pos = new Vector2(-0.65f, -0.4f);
                engines.Add(new Engine(pos, 0, 0.3f, button_offset, cg));
                pos.X = 0.65f;
                engines.Add(new Engine(pos, 0, 0.3f, button_offset, cg));
                pos.X = 0.8f;
                pos.Y = 0.4f;
                pos.X = -0.8f;
                pos.X = 0.6f;
                pos.Y = -0.0f;
                engines.Add(new Engine(pos, -90, 0.2f, button_offset, cg));
                pos.X = -0.6f;
                engines.Add(new Engine(pos, 90, 0.2f, button_offset, cg));

                for (int i = 0; i < 8; i++)
                {
                    // 9999 fills every slot when no save could be read.
                    high_scores.Add(9999);
                }
            }

            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            race_mode = new RaceMode();
            // Both modes get the same engine and mode lists, so garage edits are seen by the race.
            race_mode.LoadContent(this.GraphicsDevice, Content, modes, engines, this.high_scores);
            garage_mode = new GarageMode();
            garage_mode.LoadContent(this.GraphicsDevice, Content, modes, engines);
            modes.Add(race_mode);
            modes.Add(garage_mode);
            // The game starts in race mode, and last_current_mode matches so no reset runs on the
            // first frame.
            this.current_mode = this.race_mode;
            this.last_current_mode = this.race_mode;
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            GamePadState state = GamePad.GetState(PlayerIndex.One);
            GamePadButtons buttons = state.Buttons;

            // The Back button leaves the garage and saves, or quits from the race. It acts on the
            // press only, so a held button does not go on to quit from the race.
            if (buttons.Back == ButtonState.Pressed && !this.back_down)
            {
                if (this.current_mode == this.garage_mode)
                {
                   this.current_mode = this.race_mode;
                   save();
                }
                else
                    Exit();
            }
            this.back_down = (buttons.Back == ButtonState.Pressed);

            // Escape acts on release, not on press, so one keypress causes only one switch.
            if (Keyboard.GetState().IsKeyDown(Keys.Escape))
            {
                this.esc_down = true;
            }
            else if (this.esc_down)
            {
                if (this.current_mode == this.garage_mode)
                {
                    this.esc_down = false;
                    this.current_mode = this.race_mode;
                }
                else
                    Exit();
            }

            // Any mode change resets the race, including the return from the garage.
            if (this.current_mode != this.last_current_mode)
            {
                race_mode.reset();
                this.last_current_mode = this.current_mode;
            }
            if (this.current_mode == this.race_mode)
            {
                // The mode may change current_mode through the ref parameter.
                race_mode.Update(gameTime, ref this.current_mode);
            }
            else if (this.current_mode == this.garage_mode)
            {
                garage_mode.Update(gameTime, ref this.current_mode);
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            current_mode.Draw(gameTime, GraphicsDevice);

            base.Draw(gameTime);
        }

        /// <summary>
        /// Saving on exit keeps the layout and scores for the next session.
        /// </summary>
        protected override void OnExiting(Object sender, EventArgs args)
        {
            save();
            base.OnExiting(sender, args);
        } 

        private void save()
        {
            IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication();
            // The directory has to exist before the file can be opened inside it.
            storage.CreateDirectory("RocketRally");
            // OpenOrCreate does not truncate, so a shorter write can leave old text at the end of
            // the file.
            IsolatedStorageFileStream save_file = new IsolatedStorageFileStream("RocketRally\\save.txt",
                                                      FileMode.OpenOrCreate, storage);
            using (StreamWriter save_file_writer = new StreamWriter(save_file))
            {
                save_file_writer.WriteLine(this.engines.Count.ToString());
                foreach (Engine engine in this.engines)
                {
                    // Values are written and read in the invariant culture, so a comma decimal
                    // separator never adds extra fields to the line.
                    String engine_str = engine.pos.X.ToString(CultureInfo.InvariantCulture) + "," + engine.pos.Y.ToString(CultureInfo.InvariantCulture) + ","; 
                    engine_str +=  engine.dir.ToString(CultureInfo.InvariantCulture) + "," + engine.power_fraction.ToString(CultureInfo.InvariantCulture);
                    save_file_writer.WriteLine(engine_str);
                }
                foreach (int high_score in this.high_scores)
                    save_file_writer.WriteLine(high_score.ToString());
            }
        }

        private void load()
        {
        }
    }
}
