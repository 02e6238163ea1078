/*
 * A mutable bag of motion values: position, velocity, rotation angle and rate, torque, thrust
 * components, a list of engine flags created empty by the constructor, and nested GameState
 * objects.
 */
using System.Collections.Generic;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace MyFirstGame
{
    class GameState
    {
        public Vector2 pos;
        public Vector2 speed;
        public double rot_angle;
        public double rot_speed;
        public List<bool> engines;
        public double torq;
        public double thX;
        public double thY;
        /// <summary>
        /// Waypoint ids start at 1.
        /// </summary>
        public int next_way_point_id = 1;
        public List<GameState> game_states = new List<GameState>();

        public GameState()
        {
            engines = new List<bool>();
        }
    }
}
