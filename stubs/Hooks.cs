// Stand-in for MonoMod's generated On.* hooks: for each hooked game method an orig_X and a hook_X delegate and a
// static event. The stand-in game's method X runs its own body through every attached hook, the last attached
// outermost, so that the game's call reaches the handlers and orig reaches the game's body.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace On
{
    public static class Hook
    {
        /// <summary>Every hook attached, in the order it was attached.</summary>
        public static readonly List<Delegate> Attached = new List<Delegate>();

        /// <summary>Wraps the body in each attached hook of type H, first attached innermost.</summary>
        internal static T Chain<H, T>(T body, Func<H, T, T> wrap)
        {
            // Attaching a handler here only adds it to one shared list, and hooks are picked out
            // by delegate type whenever Chain is called. MonoMod instead applies a detour to the
            // single hooked method at the moment the handler is added.
            foreach (H hook in Attached.OfType<H>()) body = wrap(hook, body);
            return body;
        }
    }

    public static class RainWorld
    {
        public delegate void orig_OnModsInit(global::RainWorld self);
        public delegate void hook_OnModsInit(orig_OnModsInit orig, global::RainWorld self);
        public static event hook_OnModsInit OnModsInit { add => Hook.Attached.Add(value); remove => Hook.Attached.Remove(value); }
    }

    public static class RainWorldGame
    {
        public delegate void orig_Win(global::RainWorldGame self, bool malnourished);
        public delegate void hook_Win(orig_Win orig, global::RainWorldGame self, bool malnourished);
        public static event hook_Win Win { add => Hook.Attached.Add(value); remove => Hook.Attached.Remove(value); }
    }

    public static class SaveState
    {
        public delegate AbstractPhysicalObject orig_AbstractPhysicalObjectFromString(World world, string objString);
        public delegate AbstractPhysicalObject hook_AbstractPhysicalObjectFromString(orig_AbstractPhysicalObjectFromString orig, World world, string objString);
        public static event hook_AbstractPhysicalObjectFromString AbstractPhysicalObjectFromString { add => Hook.Attached.Add(value); remove => Hook.Attached.Remove(value); }
    }

    public static class Creature
    {
        public delegate void orig_SafariControlInputUpdate(global::Creature self, int playerIndex);
        public delegate void hook_SafariControlInputUpdate(orig_SafariControlInputUpdate orig, global::Creature self, int playerIndex);
        public static event hook_SafariControlInputUpdate SafariControlInputUpdate { add => Hook.Attached.Add(value); remove => Hook.Attached.Remove(value); }
    }

    public static class Player
    {
        public delegate void orig_MovementUpdate(global::Player self, bool eu);
        public delegate void hook_MovementUpdate(orig_MovementUpdate orig, global::Player self, bool eu);
        public static event hook_MovementUpdate MovementUpdate { add => Hook.Attached.Add(value); remove => Hook.Attached.Remove(value); }

        public delegate void orig_GrabUpdate(global::Player self, bool eu);
        public delegate void hook_GrabUpdate(orig_GrabUpdate orig, global::Player self, bool eu);
        public static event hook_GrabUpdate GrabUpdate { add => Hook.Attached.Add(value); remove => Hook.Attached.Remove(value); }

        public delegate void orig_ThrownSpear(global::Player self, Spear spear);
        public delegate void hook_ThrownSpear(orig_ThrownSpear orig, global::Player self, Spear spear);
        public static event hook_ThrownSpear ThrownSpear { add => Hook.Attached.Add(value); remove => Hook.Attached.Remove(value); }

        public delegate global::Player.ObjectGrabability orig_Grabability(global::Player self, PhysicalObject obj);
        public delegate global::Player.ObjectGrabability hook_Grabability(orig_Grabability orig, global::Player self, PhysicalObject obj);
        public static event hook_Grabability Grabability { add => Hook.Attached.Add(value); remove => Hook.Attached.Remove(value); }
    }

    public static class PlayerGraphics
    {
        public static class TailSpeckles
        {
            public delegate void orig_DrawSprites(global::PlayerGraphics.TailSpeckles self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos);
            public delegate void hook_DrawSprites(orig_DrawSprites orig, global::PlayerGraphics.TailSpeckles self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos);
            public static event hook_DrawSprites DrawSprites { add => Hook.Attached.Add(value); remove => Hook.Attached.Remove(value); }

            public delegate void orig_setSpearProgress(global::PlayerGraphics.TailSpeckles self, float p);
            public delegate void hook_setSpearProgress(orig_setSpearProgress orig, global::PlayerGraphics.TailSpeckles self, float p);
            public static event hook_setSpearProgress setSpearProgress { add => Hook.Attached.Add(value); remove => Hook.Attached.Remove(value); }
        }
    }

    public static class Scavenger
    {
        public delegate void orig_PickUpAndPlaceInInventory(global::Scavenger self, PhysicalObject obj);
        public delegate void hook_PickUpAndPlaceInInventory(orig_PickUpAndPlaceInInventory orig, global::Scavenger self, PhysicalObject obj);
        public static event hook_PickUpAndPlaceInInventory PickUpAndPlaceInInventory { add => Hook.Attached.Add(value); remove => Hook.Attached.Remove(value); }
    }

    public static class ScavengerAI
    {
        public delegate int orig_CollectScore(global::ScavengerAI self, PhysicalObject obj, bool weaponFiltered);
        public delegate int hook_CollectScore(orig_CollectScore orig, global::ScavengerAI self, PhysicalObject obj, bool weaponFiltered);
        public static event hook_CollectScore CollectScore { add => Hook.Attached.Add(value); remove => Hook.Attached.Remove(value); }

        public delegate int orig_WeaponScore(global::ScavengerAI self, PhysicalObject obj, bool pickupDropInsteadOfWeaponSelection);
        public delegate int hook_WeaponScore(orig_WeaponScore orig, global::ScavengerAI self, PhysicalObject obj, bool pickupDropInsteadOfWeaponSelection);
        public static event hook_WeaponScore WeaponScore { add => Hook.Attached.Add(value); remove => Hook.Attached.Remove(value); }

        public delegate bool orig_RealWeapon(global::ScavengerAI self, PhysicalObject obj);
        public delegate bool hook_RealWeapon(orig_RealWeapon orig, global::ScavengerAI self, PhysicalObject obj);
        public static event hook_RealWeapon RealWeapon { add => Hook.Attached.Add(value); remove => Hook.Attached.Remove(value); }
    }
}
