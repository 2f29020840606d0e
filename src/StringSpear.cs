/*
 * Turns a thrown spear into a leash: when a player's throw hits a creature, that creature is
 * marked controlled and the room camera follows it while a cord ties the spear to its owner.
 * HitSomething records the creature and raises the one-frame controlling request. The next Update
 * acts on that request by filling the creature's input fields, setting the owner's entry in
 * Plugin.controlling and moving camera 0. Each frame Update also checks distance, rooms,
 * shortcuts, death and the Plugin.controlling entry, and any failed check clears hasConnection,
 * restores the camera and destroys the cord. Without a connection the spear pops out of creatures,
 * counts fadeCounter down and finally bursts and destroys itself, and DrawSprites shifts its tint
 * as that count falls.
 */
using BepInEx;
using System;
using UnityEngine;
using RWCustom;
using System.Collections.Generic;
using System.Linq;
using LetMeSetMyNeedlesDown;
using MoreSlugcats;
using static ModManager;
using static Player;
using Fisobs.Properties;
using Fisobs.Core;
using static LetMeSetMyNeedlesDown.LetMeSetMyNeedlesDown;

namespace Puppetmaster;

public class StringSpear : Spear
{
    /// <summary>
    /// Typed handle on the abstract object; its stringType picks the sprite in InitiateSprites.
    /// </summary>
    public AbstractStringSpear Abstr;
    
    /// <summary>
    /// Counts down only while unlinked, and reaching zero destroys the spear; DrawSprites also
    /// reads it to set the tint.
    /// </summary>
    public int fadeCounter;
    public int fadeCounter_Max;
    /// <summary>
    /// While true the fade pauses, the cord is kept and StringSpearProperties makes the spear
    /// ungrabbable.
    /// </summary>
    public bool hasConnection;
    /// <summary>
    /// One-frame request raised by HitSomething and cleared by Update once control has been handed
    /// over.
    /// </summary>
    public bool controlling;
    public AbstractCreature controlled;
    /// <summary>
    /// Owner's creature, put back on camera 0 when the link ends.
    /// </summary>
    public AbstractCreature previousCam;
    public int popOutCounter;

    public StringSpear(AbstractStringSpear abstr) : base(abstr, abstr.world)
    {
        Abstr = abstr;
        // 400 frames of unlinked life before the spear self-destructs.
        fadeCounter_Max = 400;
        fadeCounter = fadeCounter_Max;
    }

    public override void Update(bool eu)
    {
        #region UpdateMethods
        base.Update(eu);

        //spearmasterish
        if (hasConnection && MMF 
            && mode == Mode.StuckInCreature 
            && stuckInObject != null
            && (stuckInObject is Deer || (MSC && stuckInObject is MoreSlugcats.StowawayBug)) )
        {
            // Holds the base spear's deer counter at zero while linked inside a Deer or, with
            // MoreSlugcats, a StowawayBug, so it cannot build up.
            deerCounter = 0;
        }
        
        if (!hasConnection && mode == Mode.StuckInCreature && stuckInObject != null)
        {
            // The counter must exceed 40, so an unlinked spear is freed on its 41st stuck frame
            // and the counter restarts from zero.
            popOutCounter++;
            if (popOutCounter > 40)
            {
                float k = 0;
                // Looks for this spear's own stick record to get its angle. If none matches, k
                // stays 0 and the spear is thrown along DegToVec(0) * -10.
                for (int l = 0; l < abstractPhysicalObject.stuckObjects.Count; l++)
                {
                    if (abstractPhysicalObject.stuckObjects[l] is AbstractPhysicalObject.AbstractSpearStick && (abstractPhysicalObject.stuckObjects[l] as AbstractPhysicalObject.AbstractSpearStick).Spear == abstractPhysicalObject)
                    {
                        k = (abstractPhysicalObject.stuckObjects[l] as AbstractPhysicalObject.AbstractSpearStick).angle;
                        break;
                    }
                }
                ChangeMode(Weapon.Mode.Free);
                // The mode change happens anyway; velocity, spin and particles are applied only
                // when a camera is viewing the room.
                if (room.BeingViewed)
                {
                    base.firstChunk.vel = RWCustom.Custom.DegToVec(k) * -10f;
                    base.SetRandomSpin();
                    if (stuckInObject is Deer)
                    {
                        room.AddObject(new SporeCloud(base.firstChunk.pos, Vector2.zero, Color.Lerp(new Color(0.9f, 1f, 0.8f), new Color(0.02f, 0.1f, 0.08f), 0.85f), 1f, null, 0, null));
                    }
                    for (int i = 0; i < 4; i++)
                    {
                        room.AddObject(new WaterDrip(base.firstChunk.pos, base.firstChunk.vel * UnityEngine.Random.value * 0.5f + RWCustom.Custom.DegToVec(360f * UnityEngine.Random.value) * base.firstChunk.vel.magnitude * UnityEngine.Random.value * 0.5f, false));
                    }
                }
                popOutCounter = 0;
            }
        }

        //Destruction
        if (!hasConnection && fadeCounter > 0)
        {
            // Reconnecting pauses this countdown but never refills it.
            fadeCounter--;
            if (fadeCounter == 0)
            {
                for (int j = 0; j < UnityEngine.Random.Range(4, 9); j++)
                {
                    room.AddObject(new WaterDrip(base.firstChunk.pos + rotation * UnityEngine.Random.value * 20f * ((UnityEngine.Random.value < 0.5f) ? -1f : 1f), Custom.RNV() * 15f * UnityEngine.Random.value, false));
                }
                for (int i = 0; i < UnityEngine.Random.Range(3, 6); i++)
                {
                    room.AddObject(new Spark(base.firstChunk.pos + rotation * UnityEngine.Random.value * 20f * ((UnityEngine.Random.value < 0.5f) ? -1f : 1f), Custom.RNV() * 10f * UnityEngine.Random.value, Color.white, null, 10, 20));
                }
                room.PlaySound(SoundID.Spear_Stick_In_Wall, base.firstChunk.pos, 1f, 1.25f);
                base.resetHorizontalBeamState();
                if (grabbedBy.Count > 0)
                {
                    // Loops over a copy so that releasing grasps can change grabbedBy without
                    // breaking the loop.
                    foreach (Creature.Grasp grasp in grabbedBy.ToArray())
                    {
                        grasp.Release();
                    }
                }
                Destroy();
            }
        }
        #endregion

        #region Link
        if (hasConnection)
        {
            // Only the first grasp counts as the holder.
            Creature creature = null;
            if (this.grabbedBy.Count > 0)
            {
                creature = this.grabbedBy[0].grabber;
            }

            if (controlled != null && controlled.state.dead)
            {
                controlled.controlled = false;
                controlled = null;
                hasConnection = false;
            }

            // Finds the needles entry whose needle is this spear; p is its owner. Only the first
            // match is handled, then the loop breaks.
            for (int i = 0; i < needles.Count; i++)
            {
                var kvp = needles.ElementAt(i);
                NeedleAndCord NAndCord = kvp.Key;
                Player p = kvp.Value;
                if (NAndCord.needle == this)
                {
                    //Umbilical creation
                    bool severed = false;

                    // suck is set true before the check, so for an existing cord the last clause
                    // reduces to "cord is in another room".
                    if (NAndCord.umbilical != null) NAndCord.umbilical.suck = true;
                    if (NAndCord.umbilical == null || NAndCord.umbilical.slatedForDeletetion || (NAndCord.umbilical.room != room && NAndCord.umbilical.suck))
                    {
                        // canCreateUmbilical is raised only around the RatUmbilical constructor
                        // and lowered straight after.
                        canCreateUmbilical = true;
                        NAndCord.umbilical = new RatUmbilical(room, this, p, base.firstChunk.vel);
                        room.AddObject(NAndCord.umbilical);
                        canCreateUmbilical = false;
                    }

                    if (p != null && creature == p)
                    {
                        // While the owner holds the spear, each cord point's third column moves
                        // 2.5% of the gap between its first column and the spear; a point 100
                        // units away gains 2.5.
                        for (int n = 0; n < NAndCord.umbilical.points.GetLength(0); n++)
                        {
                            NAndCord.umbilical.points[n, 2] += (firstChunk.pos - NAndCord.umbilical.points[n, 0]) * 0.025f;
                        }
                    }
                    else if (p != null)
                    {
                        //logic for when the umbilical breaks
                        if (creature != null)
                        {
                            // A holder who is not the owner and enters a shortcut severs the cord.
                            if (creature.inShortcut)
                            {
                                hasConnection = false;
                                severed = true;
                            }
                        }
                        // Breaks the link when the spear is more than 500 units from the owner and
                        // neither in flight nor stuck in a creature, or whenever it is stuck in a
                        // wall.
                        if (mode != Mode.Thrown && (Vector2.Distance(firstChunk.pos, p.firstChunk.pos) > 500 && mode != Mode.StuckInCreature ) || mode == Mode.StuckInWall)
                        {
                            hasConnection = false;
                        }
                        // The owner leaving the spear's room breaks the link, and severed also
                        // forces the cord to be destroyed.
                        if (!(p.room == room))
                        {
                            hasConnection = false;
                            severed = true;
                        }
                    }

                    if (p != null)
                    {
                        // Runs once per hit: it hands the struck creature to the owner, then
                        // clears the request.
                        if (controlling)
                        {
                            if (controlled != null && controlled.realizedCreature != null)
                            {
                                var s = controlled.realizedCreature;
                                // Seeds missing input fields with the owner's input, so the
                                // creature has input from its first controlled frame.
                                if (s.lastInputWithDiagonals == null)
                                {
                                    s.lastInputWithDiagonals = RWInput.PlayerInput(p.playerState.playerNumber, room.game.rainWorld);
                                }

                                if (s.inputWithDiagonals == null)
                                {
                                    s.inputWithDiagonals = RWInput.PlayerInput(p.playerState.playerNumber, room.game.rainWorld);
                                }
                            }
                            previousCam = p.abstractCreature;
                            if(controlled != null) controlled.controlled = true;
                            // Adds the owner's entry if it is absent, then forces it true.
                            if (!Plugin.controlling.ContainsKey(p)) Plugin.controlling.Add(p, true);
                            Plugin.controlling[p] = true;
                            this.room.game.cameras[0].followAbstractCreature = controlled;
                            this.controlling = false;
                        }

                        // Releases control when the owner's entry is false while the spear is
                        // stuck in a creature, when the owner is dead, or when the controlled
                        // creature is in a different room from the owner.
                        if (Plugin.controlling != null && Plugin.controlling.ContainsKey(p) && !Plugin.controlling[p] && mode == Mode.StuckInCreature || p.dead || (controlled != null && !(controlled.Room == p.room.abstractRoom)))
                        {
                            if (controlled != null && Plugin.controllingPlayer.ContainsKey(controlled)) Plugin.controllingPlayer.Remove(controlled);
                            hasConnection = false;
                            if (controlled != null) controlled.controlled = false;
                            controlled = null;
                            p.room.PlaySound(MoreSlugcatsEnums.MSCSoundID.SM_Spear_Grab, p.mainBodyChunk, false, 1f, 2f);
                            if (this.previousCam != null)
                            {
                                this.room.game.cameras[0].followAbstractCreature = this.previousCam;
                            }
                            // Removing the entry here means the later check at the end of this
                            // block no longer finds a false value for this owner.
                            if (Plugin.controlling.ContainsKey(p)) Plugin.controlling.Remove(p);
                        }


                        if (controlled != null && controlled.realizedCreature != null && controlled.realizedCreature.enteringShortCut != null)
                        {
                            // A controlled creature heading through a room-exit shortcut ends the
                            // link.
                            if (room.shortcutData(controlled.realizedCreature.enteringShortCut.Value).shortCutType == ShortcutData.Type.RoomExit)
                            {
                                hasConnection = false;
                            }
                        }

                        // Common teardown for every check above that cleared hasConnection this
                        // frame.
                        if (!hasConnection)
                        {
                            NAndCord.umbilical.suck = false;
                            if (this.previousCam != null)
                            {
                                this.room.game.cameras[0].followAbstractCreature = this.previousCam;
                            }
                            if (controlled != null) controlled.controlled = false;
                            controlled = null;
                            if (p != null && Plugin.controlling != null && Plugin.controlling.ContainsKey(p) && Plugin.controlling[p])
                            {
                                Plugin.controlling[p] = false;
                            }
                        }

                        // Rebuilds the cord if it is still missing while the link holds.
                        if (NAndCord.umbilical == null && hasConnection)
                        {
                            canCreateUmbilical = true;
                            NAndCord.umbilical = new RatUmbilical(room, this, p, base.firstChunk.vel);
                            room.AddObject(NAndCord.umbilical);
                            canCreateUmbilical = false;
                        }

                        if (hasConnection)
                        {
                            // A spear stuck in a creature whose owner's entry has been turned off
                            // loses its link.
                            if(mode == Mode.StuckInCreature && Plugin.controlling != null && Plugin.controlling.ContainsKey(p) && !Plugin.controlling[p])
                            {
                                hasConnection = false;
                            }
                        }
                    }
                    else
                    {
                        // An entry with no owner cannot keep a link.
                        hasConnection = false;
                    }

                    if (NAndCord.umbilical != null && !hasConnection)
                    {
                        NAndCord.umbilical.Destroy();
                    }
                    // A severed cord is destroyed even if the line above already did so.
                    if (severed)
                    {
                        NAndCord.umbilical.Destroy();
                    }
                    break;
                }
            }
        }
    }

    public override bool HitSomething(SharedPhysics.CollisionResult result, bool eu)
    {
        // Control is taken only when the base spear reports a real hit.
        bool hit = base.HitSomething(result, eu);
        if (hit)
        {
            Creature creature = null;
            Player thrower = null;
            bool thrownByPlayer = false;
            if (result.obj != null)
            {
                creature = (result.obj as Creature);
                if (creature != null)
                {
                    thrower = (this.thrownBy as Player);
                    thrownByPlayer = (thrower != null);
                }
            }
            // Requires a Player thrower and a creature target; other objects and non-player throws
            // leave control unchanged.
            if (thrownByPlayer)
            {
                controlled = creature.abstractCreature;
                controlling = true;
                // The first player to claim a creature stays mapped to it, and later hits do not
                // overwrite the mapping.
                if (this.thrownBy != null && !Plugin.controllingPlayer.ContainsKey(controlled)) Plugin.controllingPlayer.Add(controlled, thrower);
            }
        }
        return hit;
    }

    public bool CanControl()
    {
        // True only for a spear thrown by a Spearmaster-class player that is still linked.
        return this.thrownBy is Player player && player.SlugCatClass == MoreSlugcats.MoreSlugcatsEnums.SlugcatStatsName.Spear && this.hasConnection;
    }

    #endregion

    #region Graphics
    public override void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
    {
        // The stuck-in label is drawn on the HUD container, not beside the spear.
        if (stuckIns != null)
        {
            rCam.ReturnFContainer("HUD").AddChild(this.stuckIns.label);
        }

        sLeaser.sprites = new FSprite[1];
        // Sprite name is "stringspear" followed by stringType; stringType 1 gives "stringspear1".
        sLeaser.sprites[0] = new FSprite("stringspear" + Abstr.stringType, true);
        AddToContainer(sLeaser, rCam, null);
    }


    public override void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
    {
        base.DrawSprites(sLeaser, rCam, timeStacker, camPos);
        // Fraction of fade time left; with fadeCounter 100 of 400, lerp is 0.25 and the tint is
        // 75% of the way to color.
        float lerp = (float)fadeCounter / fadeCounter_Max;
        if (hasConnection)
        {
            lerp = 1;
        }

        // The floor keeps the tint at most 99% of the way to color, even at zero.
        if (lerp < 0.01f)
        {
            lerp = 0.01f;
        }

        if (PlayerGraphics.CustomColorsEnabled())
        {
            // With custom colors on, custom color slot 2 replaces white as the starting tint.
            sLeaser.sprites[0].color = Color.Lerp(PlayerGraphics.CustomColorSafety(2), color, 1 - lerp);
        }
        else
        {
            sLeaser.sprites[0].color = Color.Lerp(new Color(1f, 1f, 1f, 1), color, 1 - lerp);
        }
    }
    #endregion
}
