/*
 * Base class for the game's screens. It holds the 480 by 800 screen size, the game-area sizes and
 * public lists of modes, engines and high scores, and gives a helper that draws a stretched line
 * texture between two points. Draw is virtual and draws nothing here.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace MyFirstGame
{
    class Mode
    {
        /// <summary>
        /// Half of the 480 by 800 screen size set below.
        /// </summary>
        public Vector2 screen_center = new Vector2(240f, 400f);
        public float screen_width = 480f;
        public float screen_height = 800f;

        public List<Mode> modes;
        public Mode current_mode;

        
        
        public List<Engine> engines;

        public float button_offset = 40f;
        public float game_width = 60f;
        public float game_height = 100f;
        public float scaled_width = 2f;
        /// <summary>
        /// Both axes give the same ratio: game_width / scaled_width is 60 / 2 = 30, and game_height
        /// / scaled_height is 100 / (30/9) = 30.
        /// </summary>
        public float scaled_height = 30f/9f;

        public List<int> high_scores;

        public Mode()
        { }

        /// <summary>
        /// Draws a line that leaves a 30-pixel gap at each end. For example, (0,0) to (100,0) gives
        /// angle 0 and length 100, so the line starts at (30,0) and is 40 long. Points 60 pixels
        /// apart or closer draw nothing.
        /// </summary>
        public void DrawLine(SpriteBatch batch, Texture2D blank,
              float width, Color color, Vector2 point1, Vector2 point2)
        {
            float angle = (float)Math.Atan2(point2.Y - point1.Y, point2.X - point1.X);
            float length = Vector2.Distance(point1, point2);

            Vector2 distance = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));

            int start_distance = 30;

            point1 = point1 + distance*start_distance;
            float length_to_draw = length - 2 * start_distance;

            if (length_to_draw > 0)
            {
                // The scale stretches the texture to length_to_draw along the rotated axis and to
                // width across it, with the origin at its left edge, half a pixel down.
                batch.Draw(blank, point1, null, color,
                           angle, new Vector2(0f, 0.5f), new Vector2(length_to_draw, width),
                           SpriteEffects.None, 0);
            }
        }

        public virtual void Draw(GameTime gameTime, GraphicsDevice GraphicsDevice)
        {
        }

        
    }
}
