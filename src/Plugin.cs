/*
 * Adds a thread-like spear to the Spearmaster's tail pull. Each frame, while the pull input is
 * held, GrabUpdate drives the tail speckles' spear progress and flags those speckles in
 * StringSpeckles. At full progress it spawns an AbstractStringSpear, hands it to a free hand and
 * records it in the LetMeSetMyNeedlesDown needles table. The setSpearProgress hook clears the flag
 * whenever progress returns to 0, and DrawSprites reads the flag to narrow a sprite. The
 * controlling and controllingPlayer tables freeze a player's own movement and redirect safari
 * input to that player's number, and Win empties all three tables.
 */
using BepInEx;
using RWCustom;
using System.Collections.Generic;
using LetMeSetMyNeedlesDown;
using MoreSlugcats;
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using static MoreSlugcats.MoreSlugcatsEnums;
using Fisobs.Core;

namespace Puppetmaster
{
    [BepInPlugin("eldelix.puppetmaster", "Puppetmaster", "1.12")]
    public class Plugin : BaseUnityPlugin
    {
        /// <summary>
        /// Set on the first OnModsInit run so the atlases and hooks are added once; hooks added
        /// twice would run their logic twice per call.
        /// </summary>
        public static bool AppliedAlreadyDontDoItAgainPlease = false;
        /// <summary>
        /// Keyed by tail-speckle set: true while the spear being pulled from that tail is a string
        /// spear, set when a pull starts and cleared by any setSpearProgress(0).
        /// </summary>
        public static Dictionary<PlayerGraphics.TailSpeckles, bool> StringSpeckles = new Dictionary<PlayerGraphics.TailSpeckles, bool>();
        /// <summary>
        /// A player whose entry is true has its movement, jump, pickup and throw input blanked each
        /// frame; a fresh press of mp sets the entry back to false.
        /// </summary>
        public static Dictionary<Player, bool> controlling = new Dictionary<Player, bool>();
        /// <summary>
        /// Maps a steered creature to the player steering it, so in multiplayer its safari input is
        /// read from that player's number.
        /// </summary>
        public static Dictionary<AbstractCreature, Player> controllingPlayer = new Dictionary<AbstractCreature, Player>();

        public void OnEnable()
        {
            // The fisob is registered here at plugin enable; every other hook waits for
            // OnModsInit.
            Content.Register(new StringSpearFisob());

            On.RainWorld.OnModsInit += OnModsInit;
        }

        public static void OnModsInit(On.RainWorld.orig_OnModsInit orig, RainWorld raingame)
        {
            orig(raingame);

            if (!AppliedAlreadyDontDoItAgainPlease)
            {
                AppliedAlreadyDontDoItAgainPlease = true;
                // The PNG files are read from this mod's folder as listed in ModManager.ActiveMods
                // under the mod's id.
                var path = ModManager.ActiveMods.Find(x => x.id == "eldelix.puppetmaster").path;
                // Each atlas is loaded only if no element with that name exists yet. LoadImage
                // resizes the 0x0 texture to the PNG's size, and point filtering keeps the pixels
                // unblurred when scaled.
                if (!Futile.atlasManager.DoesContainElementWithName("stringspear1"))
                {
                    Texture2D texture = new Texture2D(0, 0);
                    texture.LoadImage(File.ReadAllBytes(Path.Combine(path, "stringspear1.png")));
                    texture.filterMode = FilterMode.Point;
                    Futile.atlasManager.LoadAtlasFromTexture("stringspear1", texture, false);
                }
                if (!Futile.atlasManager.DoesContainElementWithName("stringspear2"))
                {
                    Texture2D texture = new Texture2D(0, 0);
                    texture.LoadImage(File.ReadAllBytes(Path.Combine(path, "stringspear2.png")));
                    texture.filterMode = FilterMode.Point;
                    Futile.atlasManager.LoadAtlasFromTexture("stringspear2", texture, false);
                }
                if (!Futile.atlasManager.DoesContainElementWithName("stringspear3"))
                {
                    Texture2D texture = new Texture2D(0, 0);
                    texture.LoadImage(File.ReadAllBytes(Path.Combine(path, "stringspear3.png")));
                    texture.filterMode = FilterMode.Point;
                    Futile.atlasManager.LoadAtlasFromTexture("stringspear3", texture, false);
                }

                // Win clears the static tables so Player and TailSpeckles keys from the finished
                // cycle do not carry over into the next one.
                On.RainWorldGame.Win += ClearTheTables;

                On.Player.MovementUpdate += Player_MovementUpdate;
                On.Player.GrabUpdate += Player_GrabUpdate;
                On.Player.ThrownSpear += Player_ThrownSpear;
                On.PlayerGraphics.TailSpeckles.DrawSprites += TailSpeckles_DrawSprites;
                On.PlayerGraphics.TailSpeckles.setSpearProgress += TailSpeckles_setSpearProgress;
                On.Scavenger.PickUpAndPlaceInInventory += Scav_PickUpAndPlaceInInventory;
                On.Creature.SafariControlInputUpdate += SafariControlForMultiplePlayers;
            }
        }
        /// <summary>
        /// With more than one player, a creature listed in controllingPlayer takes input from its
        /// controller's player number. Single-player sessions and creatures not in the table keep
        /// the index they were given.
        /// </summary>
        public static void SafariControlForMultiplePlayers(On.Creature.orig_SafariControlInputUpdate orig, Creature self, int playerIndex)
        {
            int newplayerIndex = playerIndex;
            if (self.room.world.game.session.Players.Count > 1)
            {
                if (controllingPlayer.ContainsKey(self.abstractCreature))
                {
                    newplayerIndex = controllingPlayer[self.abstractCreature].playerState.playerNumber;
                }
            }
            orig(self, newplayerIndex);
        }
        /// <summary>
        /// A scavenger may take an object only when both share the same non-null room, and never a
        /// string spear that is stuck in a creature.
        /// </summary>
        public static void Scav_PickUpAndPlaceInInventory(On.Scavenger.orig_PickUpAndPlaceInInventory orig, Scavenger self, PhysicalObject obj) //i dont know why i had to add this.
        {
            // A null object returns without calling orig or touching the item tracker.
            if (obj == null) return;
            if(obj.room != null && self.room != null && obj.room == self.room)
            {
                if(obj is StringSpear)
                {
                    if ((obj as StringSpear).mode == Weapon.Mode.StuckInCreature)
                    {
                        return;
                    }
                }
                orig(self, obj);
            }
            else
            {
                // When the rooms differ or either is null, orig is skipped, and the object's
                // representation, if the tracker has one, is destroyed.
                var itemTracker = self.AI.itemTracker;
                ItemTracker.ItemRepresentation itemRepresentation = itemTracker.RepresentationForObject(obj, false);
                if (itemRepresentation != null)
                {
                    itemRepresentation.Destroy();
                }
            }
        }
        public static void ClearTheTables(On.RainWorldGame.orig_Win orig, RainWorldGame self, bool malnourished)
        {
            orig(self, malnourished);
            StringSpeckles.Clear();
            controlling.Clear();
            controllingPlayer.Clear();
        }

        public static void Player_ThrownSpear(On.Player.orig_ThrownSpear orig, Player player, Spear spear)
        { 
            orig(player, spear);
            // Set after orig, so this value replaces whatever the throw assigned; a thrown string
            // spear carries a damage bonus of 0.01.
            if (spear is StringSpear) spear.spearDamageBonus = 0.01f;
        }
        public static void Player_MovementUpdate(On.Player.orig_MovementUpdate orig, Player player, bool eu)
        {
            // Input is blanked before orig so the controlling player's slugcat stays still this
            // frame.
            if(controlling.ContainsKey(player) && controlling[player])
            {
                player.input[0].x = 0;
                player.input[0].y = 0;
                player.input[0].analogueDir *= 0;
                player.input[0].jmp = false;
                player.input[0].pckp = false;
                player.input[0].thrw = false;
                player.Blink(5);
                // input[1] is the previous frame, so only the first frame of an mp press ends
                // control; this frame's input is still blanked.
                if (player.input[0].mp && !player.input[1].mp)
                {
                    controlling[player] = false;
                }
            }
            orig(player, eu);
        }
        public static void Player_GrabUpdate(On.Player.orig_GrabUpdate orig, Player player, bool eu)
        {
            orig(player, eu);
            // Everything below applies only to the Spearmaster class.
            if(player.SlugCatClass == MoreSlugcatsEnums.SlugcatStatsName.Spear)
            {
                // True when x is 0, up is held and neither jump nor throw is pressed (the MMF
                // clause adds a beam-state check to the same inputs), and the main chunk is under
                // half submerged or the player is Rivulet.
                bool wantsToPull = ((player.input[0].x == 0 && player.input[0].y > 0 && !player.input[0].jmp && !player.input[0].thrw) ||
                    (
                    ModManager.MMF && 
                    player.input[0].x == 0 && 
                    (player.input[0].y == 1) && 
                    !player.input[0].jmp && 
                    !player.input[0].thrw &&
                        (player.bodyMode != Player.BodyModeIndex.ClimbingOnBeam || 
                        player.animation == Player.AnimationIndex.BeamTip || 
                        player.animation == Player.AnimationIndex.StandOnBeam))) 
                        && (player.mainBodyChunk.submersion < 0.5f || player.isRivulet);
                // Besides the pull direction, a pull needs pickup held, tail speckles present and
                // at least one empty hand.
                if (wantsToPull && player.graphicsModule != null && ((player.graphicsModule as PlayerGraphics).tailSpecks != null)
                    && player.input[0].pckp
                    && player.SlugCatClass == MoreSlugcatsEnums.SlugcatStatsName.Spear && (player.grasps[0] == null || player.grasps[1] == null))
                {
                    PlayerGraphics.TailSpeckles ts = (player.graphicsModule as PlayerGraphics).tailSpecks;
                    // When up was not held last frame, progress is reset to 0, which also unflags
                    // the speckles through the hook and lets the next line start a fresh string
                    // pull.
                    if (ts.spearProg > 0f && player.input[1].y < 1) ts.setSpearProgress(0f);//make it so you cant accidentally summon the 5$ spear
                    // At zero progress a new spear slot is chosen and the speckles are flagged as
                    // pulling a string spear.
                    if (ts.spearProg == 0f)
                    {
                        ts.newSpearSlot();
                        if (!StringSpeckles.ContainsKey(ts)) StringSpeckles.Add(ts, true);
                        if (StringSpeckles.ContainsKey(ts)) StringSpeckles[ts] = true;
                    }
                    // Below 0.1, progress eases toward 0.11 by 10% per frame (0, 0.011, 0.0209,
                    // ...) and crosses 0.1 after about 23 frames. After that it eases toward 1 by
                    // 3% per frame.
                    if (ts.spearProg < 0.1f)
                    {
                        ts.setSpearProgress(Mathf.Lerp(ts.spearProg, 0.11f, 0.1f));
                    }
                    else
                    {
                        // smSpearSoundReady records that the pull sound has played; it is reset
                        // when the spear completes, so each pull plays the sound once.
                        if (!player.smSpearSoundReady)
                        {
                            player.smSpearSoundReady = true;
                            player.room.PlaySound(MoreSlugcats.MoreSlugcatsEnums.MSCSoundID.SM_Spear_Pull, 0f, 1f, 0.7f + UnityEngine.Random.value * 0.5f);
                        }
                        ts.setSpearProgress(Mathf.Lerp(ts.spearProg, 1f, 0.03f));
                    }
                    // Head jitter grows linearly from 0 at progress 0.6 to a strength of 2 at 1.0;
                    // for example, 0.8 gives 1.
                    if (ts.spearProg > 0.6f)
                    {
                        (player.graphicsModule as PlayerGraphics).head.vel += RWCustom.Custom.RNV() * ((ts.spearProg - 0.6f) / 0.4f) * 2f;
                    }
                    // Easing by 3% never reaches 1, so progress snaps to 1 past 0.95; from 0.1
                    // that takes about 95 frames.
                    if (ts.spearProg > 0.95f)
                    {
                        ts.setSpearProgress(1f);
                    }
                    if (ts.spearProg == 1f)
                    {
                        player.room.PlaySound(MoreSlugcats.MoreSlugcatsEnums.MSCSoundID.SM_Spear_Grab, 0f, 1f, 0.5f + UnityEngine.Random.value * 1.5f);
                        player.smSpearSoundReady = false;
                        // The effects start at the middle tail segment, index Length/2 truncated;
                        // for example, a tail of 4 segments uses index 2.
                        Vector2 vector = (player.graphicsModule as PlayerGraphics).tail[(int)((player.graphicsModule as PlayerGraphics).tail.Length / 2f)].pos;
                        for (int j = 0; j < 4; j++)
                        {
                            Vector2 a = RWCustom.Custom.DirVec(vector, player.bodyChunks[1].pos);
                            player.room.AddObject(new WaterDrip(vector + RWCustom.Custom.RNV() * UnityEngine.Random.value * 1.5f, RWCustom.Custom.RNV() * 3f * UnityEngine.Random.value + a * Mathf.Lerp(2f, 6f, UnityEngine.Random.value), false));
                        }
                        for (int k = 0; k < 5; k++)
                        {
                            Vector2 b = RWCustom.Custom.RNV();
                            player.room.AddObject(new Spark(vector + b * UnityEngine.Random.value * 40f, b * Mathf.Lerp(4f, 30f, UnityEngine.Random.value), Color.white, null, 4, 18));
                        }
                        // Resetting to 0 here also clears this tail's StringSpeckles flag through
                        // the setSpearProgress hook.
                        ts.setSpearProgress(0f);
                        // The int overload of Random.Range excludes its upper bound, so stringType
                        // is 1, 2 or 3.
                        AbstractStringSpear abstractSpear = new AbstractStringSpear(player.room.world, player.room.GetWorldCoordinate(player.mainBodyChunk.pos), player.room.game.GetNewID(), UnityEngine.Random.Range(1, 4));
                        // The spear is added to the room's entities and given the player's
                        // abstract position before RealizeInRoom creates the StringSpear read
                        // below.
                        player.room.abstractRoom.AddEntity(abstractSpear);
                        abstractSpear.pos = player.abstractCreature.pos;
                        abstractSpear.RealizeInRoom();
                        // The spawn point starts at the head chunk, and the direction runs from
                        // the body chunk toward the head.
                        Vector2 p = player.bodyChunks[0].pos; //pos vel
                        Vector2 v = RWCustom.Custom.DirVec(player.bodyChunks[1].pos, player.bodyChunks[0].pos); //..vel
                        // When the body is more vertical than horizontal with the head on top, the
                        // spawn point moves 5 units further out and the direction flips downward,
                        // tilted 0.4 toward flipDirection and renormalized. For an upright player
                        // facing right, (0,1) becomes (0,-1), then (0.4,-1), then about
                        // (0.37,-0.93).
                        if (Mathf.Abs(player.bodyChunks[0].pos.y - player.bodyChunks[1].pos.y) > Mathf.Abs(player.bodyChunks[0].pos.x - player.bodyChunks[1].pos.x)
                            && player.bodyChunks[0].pos.y > player.bodyChunks[1].pos.y)
                        {
                            p += RWCustom.Custom.DirVec(player.bodyChunks[1].pos, player.bodyChunks[0].pos) * 5;
                            v *= -1;
                            v.x += (0.4f * player.flipDirection);
                            v.Normalize();
                        }
                        StringSpear spear = abstractSpear.realizedObject as StringSpear;
                        spear.firstChunk.HardSetPosition(p);
                        // The velocity is twice the direction plus a random unit vector scaled by
                        // a random 0–1, divided by the chunk's mass and clamped to a length of 6.
                        spear.firstChunk.vel = Vector2.ClampMagnitude((v * 2 + RWCustom.Custom.RNV() * UnityEngine.Random.value) / spear.firstChunk.mass, 6);
                        // FreeHand returns -1 when no hand is free; otherwise the new spear is
                        // grabbed into that hand.
                        if (player.FreeHand() > -1)
                        {
                            player.SlugcatGrab(spear, player.FreeHand());
                        }

                        // The needles table is walked by index from the end, removing entries
                        // whose needle or owner is slated for deletion and string spears marked
                        // without a connection.
                        for (int l = LetMeSetMyNeedlesDown.LetMeSetMyNeedlesDown.needles.Count - 1; l >= 0; l--)
                        {
                            KeyValuePair<LetMeSetMyNeedlesDown.LetMeSetMyNeedlesDown.NeedleAndCord, Player> x = LetMeSetMyNeedlesDown.LetMeSetMyNeedlesDown.needles.ElementAt(l);
                            LetMeSetMyNeedlesDown.LetMeSetMyNeedlesDown.NeedleAndCord needleAndCord = x.Key;
                            Player p2 = x.Value;
                            if (needleAndCord.needle.slatedForDeletetion || p2.slatedForDeletetion || 
                                ((needleAndCord.needle is StringSpear) && !(needleAndCord.needle as StringSpear).hasConnection))
                            {
                                LetMeSetMyNeedlesDown.LetMeSetMyNeedlesDown.needles.Remove(needleAndCord);
                            }
                        }
                        // The new spear is registered under this player with hasConnection true
                        // only when a Player ends up holding it; otherwise it is left out of the
                        // table.
                        if (spear.grabbedBy.Count > 0 && spear.grabbedBy[0].grabber is Player)
                        {
                            LetMeSetMyNeedlesDown.LetMeSetMyNeedlesDown.NeedleAndCord x = new LetMeSetMyNeedlesDown.LetMeSetMyNeedlesDown.NeedleAndCord();
                            x.needle = spear;
                            LetMeSetMyNeedlesDown.LetMeSetMyNeedlesDown.needles.Add(x, player);
                            spear.hasConnection = true;
                        }
                        else
                        {
                            spear.hasConnection = false;
                        }
                    }
                }
                else if (player.input[0].pckp && (player.input[0].x == 0 && player.input[0].y == 0 && 
                    !player.input[0].jmp && !player.input[0].thrw ||
                    (
                    ModManager.MMF &&
                    player.input[0].x == 0 &&
                    (player.input[0].y == 1) &&
                    !player.input[0].jmp &&
                    !player.input[0].thrw &&
                        (player.bodyMode != Player.BodyModeIndex.ClimbingOnBeam ||
                        player.animation == Player.AnimationIndex.BeamTip ||
                        player.animation == Player.AnimationIndex.StandOnBeam))) && 
                    (player.mainBodyChunk.submersion < 0.5f || player.isRivulet))
                    if (player.graphicsModule != null && StringSpeckles.ContainsKey((player.graphicsModule as PlayerGraphics).tailSpecks))
                    {
                        // Reached when pickup is held with a neutral or MMF-beam direction but the
                        // pull conditions fail. If this tail is flagged for a string spear, its
                        // progress is reset to 0, cancelling the pull.
                        if (StringSpeckles[(player.graphicsModule as PlayerGraphics).tailSpecks])
                        {
                            (player.graphicsModule as PlayerGraphics).tailSpecks.setSpearProgress(0f);
                        }
                    }
            }
        }
        /// <summary>
        /// Because every setSpearProgress call passes through here, any reset to exactly 0 unflags
        /// the speckles, while other values leave the flag as it is.
        /// </summary>
        public static void TailSpeckles_setSpearProgress(On.PlayerGraphics.TailSpeckles.orig_setSpearProgress orig, PlayerGraphics.TailSpeckles self, float p)
        {
            orig(self, p);
            if (p == 0f)
            {
                if (StringSpeckles.ContainsKey(self))
                {
                    StringSpeckles[self] = false;
                }
            }
        }
        /// <summary>
        /// The sprite at index startSprite + lines * rows is drawn at half width for a flagged tail
        /// and at full width otherwise; for example, startSprite 10 with 3 lines and 4 rows gives
        /// sprite 22. Resetting it each frame keeps a narrowed sprite from staying narrow.
        /// </summary>
        public static void TailSpeckles_DrawSprites(On.PlayerGraphics.TailSpeckles.orig_DrawSprites orig, PlayerGraphics.TailSpeckles self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
        {
            orig(self, sLeaser, rCam, timeStacker, camPos);
            if (StringSpeckles.ContainsKey(self))
            {
                if (StringSpeckles[self])
                {
                    sLeaser.sprites[self.startSprite + self.lines * self.rows].scaleX = 0.5f;
                }
                else sLeaser.sprites[self.startSprite + self.lines * self.rows].scaleX = 1;
            }
            else
            {
                sLeaser.sprites[self.startSprite + self.lines * self.rows].scaleX = 1;
            }
        }
    }
}
