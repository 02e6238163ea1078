/*
 * Models one thruster on a body. From the thruster's offset to the centre of gravity, its
 * direction and its share of maximum power, it derives a thrust vector, a torque and a draw scale.
 * It also places itself on a 480 by 800 screen for mouse hit tests. The constructor and
 * on_position_change compute the cached trig terms, torque arm, scale and power. thX, thY and
 * torque read these and return zero unless the engine is on with positive power. Hit tests read
 * the stored screen_pos, which only the constructor and get_screen_pos write, so after moving an
 * engine call get_screen_pos before testing clicks.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MyFirstGame
{
    class Engine
    {
        public Vector2 cg;          //centre of gravity
        public Vector2 pos;         //position of engine relative to cg
        public float dir;           //angle measured clockwise with the y-axis
        private float dir_rad;      //angle in radians (also clockwise)
        public float power;
        public float power_fraction;    //fraction of total power 
        public bool is_on;
        public bool is_selected;     // tells whether engine is selected to update power by pressing SPACEBAR 
        public float scale;
        public Vector2 screen_pos;
        private double cos_th;
        private double sin_th;
        private double torque_arm;
        private float button_offset;
        int texture_width = 90;
        float screen_width = 480.0f;
        float scaled_width = 2.0f;
        float scaled_height = 3.333333333f;
        float screen_height = 800.0f;
        public float max_power = 500.0f;

        public Engine(Vector2 pos, float dir, float power_fraction, float button_offset, Vector2 cg)
        {
            this.pos = pos;
            this.power_fraction = power_fraction;
            this.button_offset = button_offset;
            this.dir = dir; 
            dir_rad = MathHelper.ToRadians(dir);
            this.cg = cg;
            // th is dir turned back by 90 degrees; e.g. dir 90 gives th 0, so cos_th 1 and sin_th
            // 0.
            double th = MathHelper.ToRadians(dir - 90); //th is measured with respect to the -ve x axis
            cos_th = Math.Cos(th);
            sin_th = Math.Sin(th);
            // Signed perpendicular distance from cg to the thrust line; torque() multiplies it by
            // power, so changing pos, dir or cg needs on_position_change to refresh it.
            torque_arm = -(pos.X - cg.X) * sin_th - (pos.Y - cg.Y) * cos_th;
            // Scale grows with the cube root of the power share: fraction 1 gives 1.5, fraction
            // 0.125 gives 0.75.
            scale = 1.5f * (float)(Math.Pow(power_fraction, (1 / 3.0)));
            power = power_fraction*max_power;
            is_on = false;

            float edit_area_bottom = screen_height - button_offset;
            float x_pos = ((scaled_width / 2) + this.pos.X) * screen_width / scaled_width;
            // Both axes map 240 pixels per unit (480/2 and 800/3.333); with pos (0,0) and
            // button_offset 0 this gives (240, 560).
            float y_pos = edit_area_bottom - (this.pos.Y * screen_height / scaled_height) - (screen_height / 2) + 240 - 80;

            screen_pos = new Vector2(x_pos, y_pos);

        }
        /// <summary>
        /// Recomputes every value derived from dir, pos, cg and power_fraction, but not screen_pos.
        /// </summary>
        public void on_position_change()
        {
            dir_rad = MathHelper.ToRadians(dir);
            double th = MathHelper.ToRadians(dir - 90); //th is measured with respect to the -ve x axis
            cos_th = Math.Cos(th);
            sin_th = Math.Sin(th);
            torque_arm = -(pos.X - cg.X) * sin_th - (pos.Y - cg.Y) * cos_th;
            scale = 1.5f * (float)(Math.Pow(power_fraction, (1 / 3.0)));
            power = power_fraction * max_power;
        }

        public double thX(double p_dir)  //p_dir - direction cw wrt positive x-axis
        {
            double dp = Math.PI - p_dir;
            // Equals cos(th + p_dir), so with th 0 and p_dir 0 the full power points along x.
            double ret_val = 0 - cos_th * Math.Cos(dp) - sin_th * Math.Sin(dp);

            if (is_on && power > 0)
            {
                return (power * ret_val);
            }
            else
                return 0;
        }
        public double thY(double p_dir)  
        {
            double dp = p_dir + Math.PI;
            // Equals -sin(th + p_dir), the y counterpart of thX.
            double ret_val = cos_th * Math.Sin(dp) + sin_th * Math.Cos(dp);

            if (is_on && power > 0)
            {
                return (power * ret_val);
            }
            else
                return 0;
        }

        public double torque() {
            if (is_on && power > 0) return (power * torque_arm);
            else return 0;
        }

        public Vector2 get_screen_pos()
        {
            float edit_area_bottom = screen_height - button_offset;
            float x_pos = ((scaled_width / 2) + this.pos.X) * screen_width / scaled_width;
            float y_pos = edit_area_bottom - (this.pos.Y * screen_height / scaled_height) - (screen_height / 2) + 240 - 80;

            screen_pos = new Vector2(x_pos, y_pos);

            return screen_pos;
        }

        public float get_rot_angle() {
            return dir_rad;
        }
        public bool is_inside(MouseState ms)
        {
            float sq_dist = (screen_pos.X - ms.X) * (screen_pos.X - ms.X) + (screen_pos.Y - ms.Y) * (screen_pos.Y - ms.Y);
            // Hit circle radius is half the scaled texture width, 45 * scale pixels; a point
            // exactly on the edge misses.
            float r_sq = texture_width * texture_width * scale * scale / 4;

            if (sq_dist < r_sq)
            {
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// A click inside the circle toggles the engine on or off; returns whether it hit.
        /// </summary>
        public bool process_click(MouseState ms)
        {
            float sq_dist = (screen_pos.X - ms.X) * (screen_pos.X - ms.X) + (screen_pos.Y - ms.Y) * (screen_pos.Y - ms.Y);
            float r_sq = texture_width * texture_width * scale * scale / 4;

            if (sq_dist < r_sq)
            {
                is_on = !is_on;
                return true;
            }
            else
                return false;

        }
        public bool process_click(MouseState ms, double time_down)
        {
            float sq_dist = (screen_pos.X - ms.X) * (screen_pos.X - ms.X) + (screen_pos.Y - ms.Y) * (screen_pos.Y - ms.Y);
            float r_sq = texture_width * texture_width * scale * scale / 4;

            if (sq_dist < r_sq)
            {
                // Only a hold longer than 0.8 selects, and it returns true only when the engine
                // was not already selected; nothing here clears is_selected.
                if (time_down > 0.8 && !is_selected)
                {
                    is_selected = true;
                    return true;
                }
            }
            return false;

        }
    }


}
