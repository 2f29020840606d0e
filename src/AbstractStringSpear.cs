/*
 * Defines an abstract spear whose object type is the StringSpear fisob and which carries an
 * integer stringType. It is realized as a StringSpear and saved with that integer as extra data.
 */
using UnityEngine;

namespace Puppetmaster
{
    public class AbstractStringSpear : AbstractSpear
    {
        public int stringType;
        public AbstractStringSpear(World world, WorldCoordinate pos, EntityID ID, int stype) : base(world, null, pos, ID, forbiddenToPlayer: false)
        {
            type = StringSpearFisob.StringSpear;
            stringType = stype;
        }

        public override void Realize()
        {
            base.Realize();

            if (realizedObject == null)
            {
                // The StringSpear is created only if base.Realize left no realized object.
                realizedObject = new StringSpear(this);
            }
        }

        public override string ToString()
        {
            return Fisobs.Core.Ext.SaveToString(this, string.Format("{0}", stringType));
        }
    }
}
