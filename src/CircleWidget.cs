/*
 * Draws a circular gauge around a fixed screen point. Each Draw call rebuilds a 100-pixel ring
 * texture, with a red arc for b_power and a narrower yellow arc for t_power, then draws a yellow
 * thrust line and a red speed line rotated from their vectors. is_on decides for each pixel
 * whether it lies inside the ring and within the arc fraction, and create_texture applies it
 * twice, mirroring columns to flip the arc's direction by sign. The constructor fixes the size,
 * the centre and the line textures that Draw uses.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MyFirstGame
{
    class CircleWidget
    {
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
            return new Vector2(x_pos, y_pos);
        }
        /// <summary>
        /// Returns true when (x, y), with y pointing up, lies strictly between r_in and r_out and
        /// its angle, as a fraction of a turn clockwise from straight up, is below half of |power|;
        /// e.g. power 0.5 keeps fractions under 0.25, the quarter from top to right, and power 0
        /// keeps nothing.
        /// </summary>
        private bool is_on(int x, int y, double power, int r_in, int r_out) 
        {
            int r_sqr = x * x + y * y;
            double r = Math.Sqrt(r_sqr);
            double angle;

            // acos gives 0 to 0.5 turns on the right half; the left half is mapped to 0.5 to 1 so
            // the fraction runs once around the circle.
            if (x > 0)
            {
                angle = Math.Acos(y / r) / Math.PI / 2;
            }
            else 
            {
                angle = 1 - Math.Acos(y / r) / Math.PI / 2;
            }
            bool b;
            if (power > 0)
            {
                b = angle * 2 < power;
            }
            else
            {
                b = angle * 2 < -power;
            }

            if (r_sqr < r_out * r_out && r_sqr > r_in * r_in && b)
            {
                return true;
            }
            return false;
        }

        public Texture2D create_texture(GraphicsDevice gd, double b_power, double t_power)
        {
            Texture2D t = new Texture2D(gd, width, width);
            Color[] bgdata = new Color[width * width];

            // With width 100 this gives r_out 50 and r_in 33 by integer division.
            int r_out = width / 2;
            int r_in = width / 3;

            int x_output;

            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < width; y++)
                {
                    // Shift to centre-based coordinates with y flipped so positive y_t is up,
                    // matching is_on.
                    int x_t = x - r_out;
                    int y_t = r_out - y;
                    // A negative b_power mirrors each column so the red arc grows
                    // counter-clockwise from the top instead of clockwise.
                    if (b_power > 0)
                    {
                        x_output = x;
                    }
                    else 
                    {
                        x_output = width - x - 1;
                    }
                    Color c;
                    if (is_on(x_t, y_t, b_power, r_in, r_out))
                    {
                        c = Color.Red;
                    }
                    else
                    {
                        c = Color.Transparent;
                    }
                    // Every pixel is written in this pass, red or transparent, so the second pass
                    // only needs to overlay.
                    bgdata[y * width + x_output] = c;
                }
            }

            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < width; y++)
                {
                    int x_t = x - r_out;
                    int y_t = r_out - y;
                    // Mirroring is the opposite of the red pass: here positive t_power grows
                    // counter-clockwise.
                    if (t_power < 0)
                    {
                        x_output = x;
                    }
                    else {
                        x_output = width - x - 1;
                    }
                    // The yellow ring runs from 38 to 45, inside the red one, and overwrites only
                    // pixels on its arc.
                    if (is_on(x_t, y_t, t_power, r_in + 5, r_out - 5)) {
                        bgdata[y * width + x_output] = Color.Yellow;
                    }
                }
            }

            t.SetData(bgdata);
            return t;
        }
        /// <summary>
        /// Field initializers run before the constructor body, so width is 100 there.
        /// </summary>
        private int circle_widget_width = 100;
        public CircleWidget(GraphicsDevice gd, Texture2D redline_texture, Texture2D whiteline_texture, Vector2 cg_screen_pos)
        {
            width = circle_widget_width;
            this.redline_texture = redline_texture;
            this.whiteline_texture = whiteline_texture;
            this.gd = gd;
            this.texture_offset.X = circle_widget_width / 2;
            this.texture_offset.Y = circle_widget_width / 2;
            // Subtracting half the texture size places the texture's middle on the given point,
            // which center keeps as the anchor for both lines.
            this.cg_screen_pos = cg_screen_pos - texture_offset;
            this.center = cg_screen_pos;
        }
        public void Draw(SpriteBatch s_b, double b_power, double t_power, Vector2 speed, Vector2 thrust, float ship_rot_angle)
        {
            // The last frame's texture is released before a new one is built.
            if (texture != null)
                texture.Dispose();
            // A new texture is built and uploaded on every call.
            texture = create_texture(gd, b_power, t_power);

            draw_thrust(s_b, thrust);


            s_b.Draw(texture, cg_screen_pos, Color.White);

            // The line's horizontal scale is ten times the speed's length, e.g. length 3 stretches
            // redline_texture 30 times.
            float speed_ratio = speed.Length() * 10.0f;

            Vector2 line_scale = new Vector2(speed_ratio, 1);
            Vector2 line_offset = new Vector2(0, 8);

            float x = speed.X;
            float y = speed.Y;
            double r = speed.Length();
            double angle;

            // acos of y over the length is the angle from the +y axis, 0 to pi, and x sets its
            // sign; subtracting pi/2 below turns speed (1, 0), angle pi/2, into rotation 0 along
            // the texture's x axis.
            if (x > 0)
            {
                angle = Math.Acos(y / r);
            }
            else
            {
                angle = -Math.Acos(y / r);
            }
            s_b.Draw(redline_texture, center, null, Color.White, (float)angle - (float)Math.PI / 2, line_offset, line_scale, SpriteEffects.None, 1);
        }

        public void draw_thrust(SpriteBatch s_b, Vector2 thrust)
        {
            double x = thrust.X;
            double y = thrust.Y;
            double r = thrust.Length();

            // Vertical scale is the thrust length divided by 5, e.g. length 500 gives 100; width
            // is fixed at 0.7.
            Vector2 line_scale = new Vector2(0.7f, 100.0f * (float)r / 500);
            Vector2 line_offset = new Vector2(whiteline_texture.Width / 2, whiteline_texture.Height / 2);
            double angle;

            if (x > 0)
            {
                angle = Math.Acos(y / r);
            }
            else
            {
                angle = -Math.Acos(y / r);
            }

            // The origin is the texture's middle, so the line is centred on center and turned by
            // angle minus pi.
            s_b.Draw(whiteline_texture, center, null, Color.Yellow, (float)angle - (float)Math.PI, line_offset, line_scale, SpriteEffects.None, 0.0f);
        }
    }
}
