/*
 * A circular target of radius 2.5 around pos. check_collision compares the squared distance with
 * radius², so no square root is needed, and it clears activated on a hit.
 */
using Microsoft.Xna.Framework;

namespace MyFirstGame
{
    class WayPoint
    {
        public Vector2 pos;
        public float radius=2.5f;
        public bool activated=true;

        public WayPoint(Vector2 pos)
        {
            this.pos = pos;
        }

        /// <summary>
        /// Example: pos (0,0) and current_pos (1,2) give 5, which is less than 6.25, so this is a
        /// hit.
        /// </summary>
        public bool check_collision(Vector2 current_pos)
        {
            float distance = (pos.X - current_pos.X)*(pos.X - current_pos.X) + 
                             (pos.Y - current_pos.Y)*(pos.Y - current_pos.Y);
            if (distance < radius*radius)
            {
                this.activated = false;
                return true;
            }
            return false;
        }
    }
}
