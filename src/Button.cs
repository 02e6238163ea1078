/*
 * Holds a clickable on/off toggle: the constructor stores a rectangle and builds its background
 * texture once, process_click flips state when a mouse position falls strictly inside it, and
 * get_pos returns the stored corner.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MyFirstGame
{
    class Button
    {
        private int x_corner;
        private int y_corner;
        private int width;
        private int height;
        public bool state;
        private bool increasing_gradient;
        public Texture2D texture;
        public Vector2 get_pos() 
        {
            return new Vector2(x_corner, y_corner);
        }
        private Texture2D CreateBG(GraphicsDevice gd, int width, int height) 
        {
            Texture2D bgTexture = new Texture2D(gd, width, height);
            Color[] bgdata = new Color[height * width];
            int c = 200;
            for (int i = 0; i < bgdata.Length ; i++)
            {               
                // Integer division makes (i + length) / length equal 1 for every index below the
                // length, so c is 128 for each pixel, with alpha 0.
                c = (i + bgdata.Length) / bgdata.Length * 128;
                bgdata[i] = new Color(c, c, c, 0);
            }
            bgTexture.SetData(bgdata);
            return bgTexture;
        }
        public Button(GraphicsDevice gd, int x_corner, int y_corner, int width, int height, bool increasing_gradient)
        {
            this.state = false;
            this.x_corner = x_corner;
            // The stored y is 45 above the argument, e.g. 100 becomes 55, and both get_pos and the
            // hit test use this shifted value.
            this.y_corner = y_corner - 40 - 5;
            this.width = width;
            this.height = height;
            this.increasing_gradient = increasing_gradient;
            this.texture = CreateBG(gd, width, height);
        }
        public void process_click(MouseState ms)
        {
            // Strict comparisons mean points on the border don't toggle.
            if ((ms.X > x_corner && ms.X < x_corner + width &&
                ms.Y < y_corner + height && ms.Y > y_corner) )
            {
                state = !state;
            }
        }
    }
}
