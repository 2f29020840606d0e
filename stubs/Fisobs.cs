// Small working replacement for the Fisobs library, own code written from the mod's calls: it keeps each
// registered item type and joins it to the game's loader of saved objects and to the game's grab and scavenger
// queries, through the On.* hooks of those game methods.
using System;
using System.Collections.Generic;
using Fisobs.Items;
using Fisobs.Properties;
using Fisobs.Sandbox;
using static AbstractPhysicalObject;

namespace Fisobs.Core
{
    public static class Content
    {
        static readonly Dictionary<string, Fisob> fisobs = new Dictionary<string, Fisob>();

        public static void Register(params Fisob[] content)
        {
            if (fisobs.Count == 0) Attach();
            foreach (Fisob fisob in content) fisobs[fisob.Type.value] = fisob;
        }

        /// <summary>The properties a registered type gives this object, or null.</summary>
        static ItemProperties Properties(PhysicalObject obj) =>
            obj?.abstractPhysicalObject.type is AbstractObjectType type && fisobs.TryGetValue(type.value, out Fisob fisob) ? fisob.Properties(obj) : null;

        static void Attach()
        {
            On.SaveState.AbstractPhysicalObjectFromString += (orig, world, objString) =>
            {
                string[] parts = objString.Split(new[] { Ext.Separator }, 4, StringSplitOptions.None);
                if (parts.Length < 4 || !fisobs.TryGetValue(parts[1], out Fisob fisob)) return orig(world, objString);
                return fisob.Parse(world, new EntitySaveData(EntityID.FromString(parts[0]), WorldCoordinate.FromString(parts[2]), parts[3]), null);
            };
            On.Player.Grabability += (orig, self, obj) =>
            {
                Player.ObjectGrabability grabability = orig(self, obj);
                Properties(obj)?.Grabability(self, ref grabability);
                return grabability;
            };
            On.ScavengerAI.CollectScore += (orig, self, obj, weaponFiltered) =>
            {
                int score = orig(self, obj, weaponFiltered);
                Properties(obj)?.ScavCollectScore(self.scavenger, ref score);
                return score;
            };
            On.ScavengerAI.WeaponScore += (orig, self, obj, pickupDropInsteadOfWeaponSelection) =>
            {
                int score = orig(self, obj, pickupDropInsteadOfWeaponSelection);
                if (pickupDropInsteadOfWeaponSelection) Properties(obj)?.ScavWeaponPickupScore(self.scavenger, ref score);
                else Properties(obj)?.ScavWeaponUseScore(self.scavenger, ref score);
                return score;
            };
            On.ScavengerAI.RealWeapon += (orig, self, obj) =>
            {
                bool isLethal = orig(self, obj);
                Properties(obj)?.LethalWeapon(self.scavenger, ref isLethal);
                return isLethal;
            };
        }
    }

    public static class Ext
    {
        internal const string Separator = "<o>";

        /// <summary>The object's ID, type and place, then its custom data, as the game's loader reads them.</summary>
        public static string SaveToString(this AbstractPhysicalObject self, string customData = "") =>
            string.Join(Separator, self.ID, self.type, self.pos.SaveToString(), customData);
    }

    public sealed class EntitySaveData
    {
        public readonly EntityID ID;
        public readonly WorldCoordinate Pos;
        public readonly string CustomData;
        public EntitySaveData(EntityID ID, WorldCoordinate Pos, string CustomData) { this.ID = ID; this.Pos = Pos; this.CustomData = CustomData; }
    }
}

namespace Fisobs.Items
{
    using Fisobs.Core;

    public abstract class Fisob
    {
        public readonly AbstractObjectType Type;
        protected Fisob(AbstractObjectType type) { Type = type; }
        public abstract AbstractPhysicalObject Parse(World world, EntitySaveData saveData, SandboxUnlock unlock);
        public virtual ItemProperties Properties(PhysicalObject forObject) => null;
    }
}

namespace Fisobs.Properties
{
    /// <summary>Each method may change the game's answer for an object of a registered type.</summary>
    public abstract class ItemProperties
    {
        public virtual void Grabability(Player player, ref Player.ObjectGrabability grabability) { }
        public virtual void LethalWeapon(Scavenger scav, ref bool isLethal) { }
        public virtual void ScavWeaponPickupScore(Scavenger scav, ref int score) { }
        public virtual void ScavCollectScore(Scavenger scav, ref int score) { }
        public virtual void ScavWeaponUseScore(Scavenger scav, ref int score) { }
    }
}

namespace Fisobs.Sandbox
{
    public sealed class SandboxUnlock { }
}
