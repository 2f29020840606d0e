// Small working replacement for the LetMeSetMyNeedlesDown mod, own code written from the mod's calls: the table of
// needles with their cords and owners, and the cord itself.
using System.Collections.Generic;
using UnityEngine;

namespace LetMeSetMyNeedlesDown
{
    public class LetMeSetMyNeedlesDown
    {
        /// <summary>Each needle with its cord, and the player it belongs to.</summary>
        public static Dictionary<NeedleAndCord, Player> needles = new Dictionary<NeedleAndCord, Player>();
        /// <summary>Raised by a caller only while it builds a cord.</summary>
        public static bool canCreateUmbilical;

        public class NeedleAndCord
        {
            public Spear needle;
            public RatUmbilical umbilical;
        }
    }

    /// <summary>
    /// A cord from a spear to its player. points[n, 0] is a point's position, [n, 1] its last position and [n, 2] its
    /// velocity; each update moves the points by their velocity, slows them, and keeps the ends on spear and player.
    /// </summary>
    public class RatUmbilical : UpdatableAndDeletable
    {
        public readonly Vector2[,] points = new Vector2[10, 3];
        /// <summary>Set by the owner while the cord is in use.</summary>
        public bool suck;
        readonly PhysicalObject spear;
        readonly Player player;

        public RatUmbilical(Room room, PhysicalObject spear, Player player, Vector2 vel)
        {
            this.room = room;
            this.spear = spear;
            this.player = player;
            int last = points.GetLength(0) - 1;
            for (int n = 0; n <= last; n++)
            {
                points[n, 0] = points[n, 1] = spear.firstChunk.pos + (player.mainBodyChunk.pos - spear.firstChunk.pos) * (n / (float)last);
                points[n, 2] = vel;
            }
        }

        public override void Update(bool eu)
        {
            int last = points.GetLength(0) - 1;
            for (int n = 0; n <= last; n++)
            {
                points[n, 1] = points[n, 0];
                points[n, 0] += points[n, 2];
                points[n, 2] *= 0.8f;
            }
            points[0, 0] = spear.firstChunk.pos;
            points[last, 0] = player.mainBodyChunk.pos;
        }
    }
}
