/*
 * Draws a red ring marker and a thrust line. On each Draw the ring is rebuilt as a new texture at
 * the given scale, and the texture from the call before is disposed. draw_thrust turns a white
 * line texture, tinted Firebrick, about the fixed center point given to the constructor.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace MyFirstGame
{
    class SelectionMarker
    {
        public int circle_widget_width = 100;
        private int x_pos;
        private int y_pos;
        private int width;
        public float fraction_lower_angle;
        public float fraction_higher_angle;
        public float fraction_lower_speed;
        public float fraction_higher_speed;
        private bool increasing_gradient;
        public Texture2D texture;

        private Texture2D redline_texture;
        private Texture2D whiteline_texture;
        private GraphicsDevice gd;

        private Vector2 texture_offset;
        private Vector2 cg_screen_pos;
        private Vector2 center;

        public Vector2 get_pos()
        {
            return new Vector2(this.x_pos, this.y_pos);
        }

        /// <summary>
        /// A point is on the ring only when its squared distance is strictly between r_in² and
        /// r_out². For r_in 47 and r_out 50, (48,0) gives 2304, which lies between 2209 and 2500,
        /// so it is on the ring.
        /// </summary>
        private bool is_on(int x, int y, int r_in, int r_out)
        {
            int r_sq = x * x + y * y;
            bool on = r_sq >= r_out * r_out || r_sq <= r_in * r_in ? false : true;
            if (on)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Overwrites the width field. With scale 1, width is 100, center is 50, r_in is 47 and
        /// r_out is 50, which gives a red ring about 3 pixels thick. Pixels off the ring are
        /// transparent.
        /// </summary>
        public Texture2D create_texture(double scale)
        {
            width = (int)(circle_widget_width * scale);
            Texture2D proceduralTexture = new Texture2D(this.gd, width, width);
            Color[] colorData = new Color[width * width];
            int x;
            int y;
            int center = width / 2;
            int r_in = width / 2 - 3;
            int r_out = width / 2;

            for (x = 0; x < width; x++)
            {
                for (y = 0; y < width; y++)
                {
                    int x_rel = x - center;
                    // Flips y so that up is positive. The ring is symmetric, so this does not
                    // change the image.
                    int y_rel = center - y;
                    Color to_draw_pixel;
                    bool on = is_on(x_rel, y_rel, r_in, r_out);
                    if (on)
                        to_draw_pixel = Color.Red;
                    else
                        to_draw_pixel = Color.Transparent;
                    // Row-major order, as SetData expects for a width by width texture.
                    colorData[y * width + x] = to_draw_pixel;
                }
            }

            proceduralTexture.SetData(colorData);
            return proceduralTexture;
        }

        /// <summary>
        /// texture_offset is half the default widget size (50,50), so cg_screen_pos holds the
        /// top-left corner for a texture centered on the given point. center keeps the point
        /// itself, and draw_thrust uses it.
        /// </summary>
        public SelectionMarker(GraphicsDevice gd, Texture2D redline_texture, Texture2D whiteline_texture, Vector2 cg_screen_pos)
        {
            width = circle_widget_width;
            this.redline_texture = redline_texture;
            this.whiteline_texture = whiteline_texture;
            this.gd = gd;
            this.texture_offset.X = circle_widget_width/2;
            this.texture_offset.Y = circle_widget_width/2;
            this.cg_screen_pos = cg_screen_pos - this.texture_offset;
            this.center = cg_screen_pos;
        }

        public void Draw(SpriteBatch s_b, Vector2 pos, float scale)
        {
            // A new texture is built on every call; the one from the call before is released
            // first.
            if (texture != null)
                texture.Dispose();
            texture = create_texture(scale);
            s_b.Draw(texture, pos, Color.White);
        }

        public void draw_thrust(SpriteBatch s_b, Vector2 thrust)
        {
            double thrust_x = thrust.X;
            double thrust_y = thrust.Y;
            double r = thrust.Length();
            // The line's length scale grows with the thrust magnitude, at r / 5. A thrust of
            // length 500 stretches the texture 100 times.
            Vector2 size = new Vector2(0.7f, 100f * (float)r / 500f);
            Vector2 origin = new Vector2(this.whiteline_texture.Width / 2, this.whiteline_texture.Height / 2);
            double line_angle;
            // Acos(y/r) gives the angle from +Y only in the range 0 to π. The sign of x picks the
            // side, so the full circle is covered. For example, (10,0) gives π/2, and (0,10) gives
            // 0.
            if (thrust_x > 0.0)
            {
                line_angle = Math.Acos(thrust_y / r);
            }
            else
            {
                line_angle = -Math.Acos(thrust_y / r);
            }

            // The origin is the texture's center, so the line turns about center.
            s_b.Draw(this.whiteline_texture, this.center, null, Color.Firebrick, (float)line_angle-((float)Math.PI), origin, size, SpriteEffects.None, 0);
        }

    }

}
