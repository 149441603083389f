/*
 * Tracks one entity's electric charge and its link to a single charging parent, forming a tree of
 * conductors fed by pipes or always-charged sources. Update fills or drains the charge, collects
 * nearby conductive entities while charged, and sets the looping sound's volume. UpdateConnections
 * checks the parent link with raycasts, drops it after lasting obstruction, and lets charged nodes
 * adopt drained neighbours as children. Changes to a parent's children list and handling of the
 * owner's death are mostly deferred through flags and applied in later Update or UpdateConnections
 * calls. SaveStates and SetStates move charge, link length, parent, pipe and child IDs through
 * fixed-size short and float arrays.
 */
using System;
using System.Collections.Generic;

using QUARAREN;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectFluid.Particles;
using ProjectFluid.Sounds;
using ProjectFluid.Util;
using Jitter;
using Jitter.LinearMath;
using Jitter.Dynamics;
using Jitter.Dynamics.Constraints;
using Jitter.Collision;

namespace ProjectFluid
{
    /// <summary>
    /// Allows entities to carry and receive current.
    /// This class handles all the connection and emits, receives and decrees. Manges everything about charge.
    /// </summary>
    public class ConductiveComponent : IEntityComponent
    {
        #region Fields

        /// <summary>
        /// Caps how many children UpdateConnections will adopt, and fixes the six child slots
        /// written by SaveStates, so the short state count is 8 (parent, pipe and six children).
        /// </summary>
        private const int Max_Children_Count = 6;
        /// <summary>
        /// Largest delta in seconds that UpdateConnectionsAbsTime passes on; a gap of 1 s is
        /// clamped to 0.25 s so one long pause cannot break a link by itself.
        /// </summary>
        private const float MAX_ABS_UPDATE_TIME = 0.25f;

        /// <summary>
        /// The radius within which another conductive component can charge this.
        /// This can be negative.
        /// </summary>
        private readonly float radius;

        /// <summary>
        /// Position relative to the owner's body's position.
        /// </summary>
        private readonly JVector relPosition;

        /// <summary>
        /// Whether this conductive is charged by itself.
        /// This can be changed = changes the visibility of this.
        /// </summary>
        private volatile bool isCharged = false;

        /// <summary>
        /// Tells whether this conductive can't be charged.
        /// </summary>
        public readonly bool IsInsulated;

        /// <summary>
        /// Tells whether the owner of this is a conductive block.
        /// </summary>
        public readonly bool IsConductiveBlock;

        /// <summary>
        /// How charged this conductive is. 0 = 0% charged, 1 = 100% charged.
        /// Once 100% charged, current can be sent trough the connection to other.
        /// </summary>
        private volatile float chargeState = 0f;

        /// <summary>
        /// The distance to the parent.
        /// This value has to be maintained outside.
        /// </summary>
        private float connectionLength = 0f;

        /// <summary>
        /// Time since the connections has been lost.
        /// </summary>
        private float connectionLostTime = 0f;

        /// <summary>
        /// Indicates that this conductive is always charged.
        /// </summary>
        private readonly bool alwaysCharged;

        /// <summary>
        /// Draw manager reference.
        /// </summary>
        private readonly CurrentDrawManager CurrentDrawMgr;

        /// <summary>
        /// Spark effects at the first and second obstruction hit points. They are created once when
        /// an obstruction persists, then only moved. The references are dropped when the link is
        /// good again.
        /// </summary>
        private ParticleCurrentBreak connectionLostParticles = null;
        private ParticleCurrentBreak connectionLostParticles2 = null;
        private bool connectionLostParticlesStarted = false;

        /// <summary>
        /// Set by OwnerDied and consumed by whichever of DisposePhysics or UpdateConnections runs
        /// next.
        /// </summary>
        private volatile bool mustHandleOwnerDied = false;

        #region connection fields

        /// <summary>
        /// The component this one draws charge from, or null. Its children list holds this
        /// component only after the deferred add in Update, or the direct add in SetStates.
        /// </summary>
        private volatile ConductiveComponent charger_Parent = null;
        /// <summary>
        /// Parent that must drop this component from its children on the next Update; set when
        /// UpdateConnections gives up on the link.
        /// </summary>
        private ConductiveComponent remove_from_charger_Parent;
        /// <summary>
        /// Components charged by this one; read by Draw to mark links and by SaveStates to write
        /// child IDs.
        /// </summary>
        private readonly List<ConductiveComponent> children = new List<ConductiveComponent>(Max_Children_Count);

        /// <summary>
        /// Filled in Update while charged with conductive entities within this component's radius,
        /// and scanned in UpdateConnections for adoption candidates; both sides take the lock on
        /// it.
        /// </summary>
        private readonly List<Entity> NeighboursTemp =
            new List<Entity>(40);

        /// <summary>
        /// Set by IAmYourFather so the next Update appends this to the parent's children; SetStates
        /// clears it because it adds the child itself.
        /// </summary>
        private bool add_to_parent_charging = false;

        /// <summary>
        /// Three distance constraints between this body and the parent's body, created together in
        /// IAmYourFather and removed together in ConnectionLost.
        /// </summary>
        private PointPointDistance connConstraint_MinDist = null;
        private PointPointDistance connConstraint_MaxDist1 = null;
        private PointPointDistance connConstraint_MaxDist2 = null;

        #endregion

        private readonly SoundEmitter soundEmitter;

        /// <summary>
        /// Absolute time of the last UpdateConnectionsAbsTime call; -1 means no baseline yet, so
        /// the next call uses a zero delta.
        /// </summary>
        private long lastUpdateAbsTime = -1L;

        #endregion

        #region Properties

        /// <summary>
        /// The Entity that uses this component.
        /// </summary>
        public Entity Owner
        {
            get;
            set;
        }

        /// <summary>
        /// ID of this from Owner.UniqueID.
        /// </summary>
        public Int16 ConductiveID
        {
            // The ID stored by SaveStates for parents and children and looked up again in
            // SetStates.
            get { return Owner.UniqueID; }
        }

        /// <summary>
        /// World position of this conductive.
        /// </summary>
        public JVector WorldPosition
        {
            get { return Owner.BodyPosition + relPosition; }
        }

        /// <summary>
        /// Whether this is charged and can be used to charge other conductive components.
        /// </summary>
        public bool IsCharged
        {
            get { return isCharged; }
            private set { isCharged = value; }
        }

        public float ChargeState
        {
            get { return chargeState; }
            private set { chargeState = value; }
        }

        /// <summary>
        /// Whether this conductive receives or searches for current.
        /// </summary>
        public bool IsBeingCharged
        {
            // True while a pipe or parent feeds this but the charge has not yet reached 1.
            get { return !IsCharged && ((ConnectedPipe != null) || (charger_Parent != null)); }
        }

        public bool IsSearchingForParent
        {
            // Only fully drained, unlinked components can be adopted; one still draining leftover
            // charge is skipped until it reaches 0.
            get { return !IsCharged && ChargeState <= 0f && (ConnectedPipe == null) && charger_Parent == null; }
        }


        /// <summary>
        /// Whether this is or searches for current.
        /// </summary>
        public bool IsActive()
        {
            return IsCharged || IsBeingCharged;
        }

        /// <summary>
        /// Whether this conductive is connected to a pipe.
        /// </summary>
        public bool IsConnectedToPipe
        {
            get { return ConnectedPipe != null; }
        }

        /// <summary>
        /// Returns the pipe this conductive is connected to, null otherwise.
        /// </summary>
        public CurrentPipeBlockEntity ConnectedPipe
        {
            get;
            private set;
        }

        public float ConnectionDist
        {
            // Straight-line distance to the parent, or 0 with no parent.
            get { return charger_Parent != null ? (charger_Parent.WorldPosition - this.WorldPosition).Length() : 0f; }
        }

        public float ConnectionStress
        {
            get
            {
                ConductiveComponent p = charger_Parent;
                if (p != null)
                {
                    float dist = ConnectionDist;
                    // Stress is 0 inside the parent's radius and grows linearly past it: radius 4
                    // at distance 5 gives (5-4)/4*2 = 0.5, and at distance 6 it gives 1.
                    return dist <= p.radius ? 0f : (dist - p.radius) / p.radius * 2f;
                }
                return 0f;
            }
        }

        #endregion

        /// <summary>
        /// Set on each CheckConnection call: rays for new links pass through the player, rays for
        /// existing links can stop on the player.
        /// </summary>
        private bool _ignorePlayer = true; //ignore the player on collision check
        /// <summary>
        /// Set by CheckConnection whenever its ray hits a body that belongs to the current player;
        /// UpdateConnections reads it after checking the parent link to hurt the player.
        /// </summary>
        private bool playerHit = false;


        /// <summary>
        /// Creates a conductive component.
        /// Connections can be made using Update Connections.
        /// </summary>
        /// <param name="_Owner"></param>
        /// <param name="_RelPosition"></param>
        /// <param name="_Radius"></param>
        public ConductiveComponent(Entity _Owner, JVector _RelPosition, float _Radius, bool _AlwaysCharged = false)
        {
            Owner = _Owner;
            this.relPosition = _RelPosition;
            this.radius = _Radius;
            this.IsConductiveBlock = _Owner is ConductiveBlockEntity;
            // Only conductive block owners can be insulated; any other owner is never insulated.
            this.IsInsulated = IsConductiveBlock && ((_Owner as ConductiveBlockEntity).IsInsulated);
            alwaysCharged = _AlwaysCharged;
            // An always-charged component starts full. The drain in Update skips it even without a
            // parent or pipe.
            IsCharged = _AlwaysCharged;
            ChargeState = _AlwaysCharged ? 1f : 0f;

            CurrentDrawMgr = GameManager.CurrentDrawManager;

            // Each component owns a looping air sound at its world position, registered with the
            // sound manager and given a random pitch. Update starts and stops it.
            soundEmitter = GameManager.SoundManager.CreateGeneralSound(
                SoundManager.GeneralSound.ElectAir,
                WorldPosition.Convert(), Vector3.Forward, Vector3.Up, false);
            soundEmitter.Pitch = Helper.GetRandomSingle(-0.5f, 0.5f);
            GameManager.SoundManager.AddSound(soundEmitter);
        }

        public void Initialize()
        {
        }

        /// <summary>
        /// Lets a pending owner death release the parent link and physics constraints before
        /// physics is torn down.
        /// </summary>
        public void DisposePhysics()
        {
            if (mustHandleOwnerDied)
            {
                HandleOwnerDied();
            }
        }

        public void Draw(float deltaSecs)
        {
            // Marks the links to all children and the link to the parent as visible. A link
            // between two components can therefore be marked from both ends in the same frame.
            for (int i = 0, count = children.Count; i != count; ++i)
            {
                CurrentDrawMgr.MarkVisible(Owner, children[i].Owner, true);
            }
            if (charger_Parent != null)
            {
                CurrentDrawMgr.MarkVisible(charger_Parent.Owner, Owner, true);
            }

            // Moves the sound with the component each frame.
            soundEmitter.SetOrientation(deltaSecs, WorldPosition.Convert(), Vector3.Forward, Vector3.Up);
        }

        public void Update(float deltaSecs)
        {
            // Applies the child registration queued by IAmYourFather. The parent's children list
            // changes here, not while the parent may be scanning in UpdateConnections.
            if (add_to_parent_charging && charger_Parent != null)
            {
                charger_Parent.children.Add(this);
                add_to_parent_charging = false;
            }

            // Applies the removal queued when UpdateConnections dropped the parent.
            if (remove_from_charger_Parent != null)
            {
                remove_from_charger_Parent.children.Remove(this);
                remove_from_charger_Parent = null;
            }

            if (charger_Parent != null || ConnectedPipe != null)
            {
                if (!IsCharged)
                {
                    if (ConnectedPipe != null)
                    {
                        // Pipe charging is linear and fills in CONDUCTIVE_CHARGE_TIME seconds.
                        ChargeState += deltaSecs / GameConstants.CONDUCTIVE_CHARGE_TIME;
                    }
                    else if (charger_Parent != null)
                    {
                        // Parent charging works up to 1.6 times the parent's radius, the same
                        // limit CheckConnection uses for existing links.
                        float dist = (WorldPosition - charger_Parent.WorldPosition).Length();
                        float radiusToUse = charger_Parent.radius * 1.6f;

                        if (dist < radiusToUse)
                        {
                            // The rate factor runs from 1.0 at distance 0 to 0.4 at the edge. With
                            // radius 5 the limit is 8, and distance 4 gives (1-0.5)*0.6+0.4 = 0.7,
                            // so filling takes CONDUCTIVE_CHARGE_TIME/0.7. Beyond the limit the
                            // charge holds still.
                            ChargeState += ((1f - dist / radiusToUse) * 0.6f + 0.4f) * deltaSecs /
                                           GameConstants.CONDUCTIVE_CHARGE_TIME;
                        }
                    }

                    // Clamps to exactly 1 and marks the component charged. After that this branch
                    // is skipped, so the charge stays at 1 while the link lasts.
                    if (ChargeState >= 1)
                    {
                        ChargeState = 1;
                        IsCharged = true;
                    }
                }
            }
            else //if does not have charger parent, reduce charge.
            {
                // Reached only with neither parent nor pipe. The charge drains at
                // 1/CONDUCTIVE_UNCHARGE_TIME per second, and IsCharged is cleared on each draining
                // step.
                if (!alwaysCharged && ChargeState > 0)
                {
                    ChargeState -= 1f / GameConstants.CONDUCTIVE_UNCHARGE_TIME * deltaSecs;

                    if (ChargeState < 0)
                        ChargeState = 0;

                    IsCharged = false;
                }
            }
            // Neighbours are gathered only while charged. Otherwise the list keeps its old
            // contents, but UpdateConnections reads it only for charged or always-charged
            // components.
            if (IsCharged)
            {
                lock (NeighboursTemp)
                {
                    NeighboursTemp.Clear();
                    // Searches with this component's own radius, which matches the distance limit
                    // CheckConnection applies to new links.
                    Owner.scene.GetDynamicEntitiesInRadius(NeighboursTemp, WorldPosition.Convert(), radius,
                                                           EntityType.Conductive);
                }
            }

            // Volume follows the charge from 0 to 1; the sound stops once the charge reaches 0.
            if (ChargeState > 0)
            {
                soundEmitter.Volume = ChargeState;
                if (!soundEmitter.IsStarted)
                {
                    soundEmitter.Start();
                }
            }
            else if (soundEmitter.IsStarted)
            {
                soundEmitter.Stop(false);
            }
        }

        /// <summary>
        /// Sets the baseline so the next UpdateConnectionsAbsTime call measures its delta from
        /// absTime.
        /// </summary>
        public void ResetUpdateConnectionsAbsTime(long absTime)
        {
            lastUpdateAbsTime = absTime;
        }

        public void UpdateConnectionsAbsTime(long absTime)
        {
            if (lastUpdateAbsTime != -1 && absTime > lastUpdateAbsTime)
            {
                // Divides the difference by 10,000,000 to get seconds, so a difference of
                // 2,500,000 gives 0.25.
                float dt = (absTime - lastUpdateAbsTime) / 10000f / 1000f;
                if (dt < MAX_ABS_UPDATE_TIME)
                {
                    UpdateConnections(dt);
                }
                else
                {
                    UpdateConnections(MAX_ABS_UPDATE_TIME);
                }
            }
            else
            {
                // On the first call, or when time did not advance, the checks still run with a
                // zero delta, so the lost-connection timer does not grow.
                UpdateConnections(0f);
            }
            lastUpdateAbsTime = absTime;
        }

        public void UpdateConnections(float deltaSecs)
        {
            // A pending owner death is handled first, so the link checks below see the cleared
            // state.
            if (mustHandleOwnerDied)
            {
                HandleOwnerDied();
            }

            if (charger_Parent != null)
            {
                JVector conHitPos, conHitDir, conHitPos2;
                // Checks an existing link: the range is 1.6 times the radius, the player can block
                // the ray, and a second hit point is requested for the spark effects.
                ConnectionCheckResult checkResult = CheckConnection(
                    charger_Parent, this, true, out conHitPos, out conHitDir, true, out conHitPos2);

                if (checkResult != ConnectionCheckResult.ConnectionGood)
                {
                    if (checkResult == ConnectionCheckResult.BodyBetween)
                    {
                        // Sparks appear only once a failure has already added time in an earlier
                        // call. An obstruction that clears right away, or one counted with a zero
                        // delta, produces no effect.
                        if (connectionLostTime > 0)
                        {
                            if (!connectionLostParticlesStarted)
                            {
                                // The first spark sits at the near hit point facing back toward
                                // the source. The second sits on the target side if the reverse
                                // ray found a body, which is detected by a non-zero position.
                                connectionLostParticles = GameManager.ParticleManager.CreateCurrentBreak(
                                    conHitPos.Convert(),
                                    -conHitDir.Convert(),
                                    1f, this.Owner.ZoneBits, new Vector3(1), false);
                                GameManager.ParticleManager.QuickPlayParticles(connectionLostParticles,
                                                                               1.9f, false, 1.25f, false);
                                GameManager.SoundManager.QuickStartGeneral3DCue(
                                    SoundManager.GeneralSound.ElectSpark,
                                    WorldPosition.Convert(), Vector3.Forward, Vector3.Up, 1f, -0.5f, false);
                                connectionLostParticlesStarted = true;

                                if (!conHitPos2.IsNearlyZero())
                                {
                                    connectionLostParticles2 = GameManager.ParticleManager.CreateCurrentBreak(
                                        conHitPos2.Convert(),
                                        conHitDir.Convert(),
                                        1f, this.Owner.ZoneBits, new Vector3(1), false);
                                    GameManager.ParticleManager.QuickPlayParticles(connectionLostParticles2,
                                                                                   1.9f, false, 1.25f, false);
                                }
                            }
                            else
                            {
                                // On later failing calls the existing effects follow the moving
                                // hit points.
                                if (connectionLostParticles != null)
                                {
                                    connectionLostParticles.Position = conHitPos.Convert();
                                }
                                if (connectionLostParticles2 != null && !conHitPos2.IsNearlyZero())
                                {
                                    connectionLostParticles2.Position = conHitPos2.Convert();
                                }
                            }
                        }
                    }

                    // Any failure adds time, including being out of range. The link is dropped
                    // after 0.5 s in total, which is about five failing calls at 0.1 s, or at once
                    // when the partners are invalid (source uncharged, or insulated).
                    connectionLostTime += deltaSecs;
                    if (checkResult == ConnectionCheckResult.InvalidPartners || connectionLostTime >= 0.5f)
                    {
                        // The removal from the parent's children is queued for the next Update
                        // instead of being done here.
                        CurrentDrawMgr.Remove(charger_Parent.Owner, this.Owner);
                        remove_from_charger_Parent = charger_Parent;
                        ConnectionLost();
                    }
                }
                else
                {
                    // A good check resets the timer and forgets the spark effects so a later
                    // failure creates new ones.
                    connectionLostTime = 0;
                    if (connectionLostParticlesStarted)
                    {
                        connectionLostParticlesStarted = false;
                        connectionLostParticles = null;
                        connectionLostParticles2 = null;
                    }
                }

                // playerHit was just set by the parent check, so the player is hurt when they
                // stand in the ray of this link.
                if (playerHit)
                {
                    GameManager.Scene.CurrentPlayer.HealthController.HitByCurrent();
                }
            }

            //search for new neighbour fathers
            if ((IsCharged && (charger_Parent != null || ConnectedPipe != null)) || alwaysCharged)
            {
                // Only charged components fed by a parent or pipe, or always-charged ones, pass
                // charge on to their neighbours.
                lock (NeighboursTemp)
                {
                    int i = 0;
                    for (int j = NeighboursTemp.Count; i < j; i++)
                    {
                        Entity neigh = NeighboursTemp[i];
                        if (neigh == Owner)
                        {
                            continue;
                        }
                        ConductiveComponent candidate = neigh.GetConductiveComp();
                        // A candidate must be drained and unlinked, must not be our parent, must
                        // hold no more charge than we do, and must not be one of our ancestors.
                        // The ancestor test stops cycles in the tree.
                        if (candidate.IsSearchingForParent && candidate != charger_Parent && candidate.ChargeState <= ChargeState && !isFatherConductive(candidate))
                        {
                            // New links use the plain radius with the player ignored. The child
                            // limit is compared with the current list, which does not yet include
                            // children adopted earlier in this pass.
                            if (CheckConnection(this, candidate, false) ==
                                ConnectionCheckResult.ConnectionGood &&
                                children.Count < Max_Children_Count)
                            {
                                candidate.IAmYourFather(this);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the UpdateConnections path, this removes the component from the parent's children
        /// immediately. It zeroes the charge even when there is no parent.
        /// </summary>
        private void HandleOwnerDied()
        {
            ChargeState = 0f;
            IsCharged = false;
            if (charger_Parent != null)
            {
                CurrentDrawMgr.Remove(charger_Parent.Owner, this.Owner);
                charger_Parent.children.Remove(this);
                ConnectionLost();
            }
            mustHandleOwnerDied = false;
        }

        /// <summary>
        /// Walks up the parent chain until it reaches null or comes back to this component,
        /// returning true if condToCheck is on the chain.
        /// </summary>
        private bool isFatherConductive(ConductiveComponent condToCheck)
        {
            for (ConductiveComponent parentItr = charger_Parent;
                 parentItr != null && parentItr != this;
                 parentItr = parentItr.charger_Parent)
            {
                if (parentItr == condToCheck)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Convenience overload for callers that need only the result, not the hit point or
        /// direction.
        /// </summary>
        private ConnectionCheckResult CheckConnection(ConductiveComponent sourceConductive,
                                                      ConductiveComponent targConductive, bool existingConnection)
        {
            JVector conHitPos, conHitDir;
            return CheckConnection(sourceConductive, targConductive, existingConnection, out conHitPos, out conHitDir);
        }

        /// <summary>
        /// Convenience overload that skips the second, reverse raycast.
        /// </summary>
        private ConnectionCheckResult CheckConnection(ConductiveComponent sourceConductive,
                                                      ConductiveComponent targConductive, bool existingConnection,
                                                      out JVector connectionHitPos, out JVector connectionHitDir)
        {
            JVector conHitPos;
            return CheckConnection(
                sourceConductive, targConductive, existingConnection,
                out connectionHitPos, out connectionHitDir, false, out conHitPos);
        }

        /// <summary>
        /// Checks run in order: partner validity, then range, then a raycast from source to target
        /// in which the first body not filtered out decides the result. An insulated block is still
        /// valid next to another conductive block within BlockSize.
        /// </summary>
        private ConnectionCheckResult CheckConnection(ConductiveComponent sourceConductive,
                                              ConductiveComponent targConductive, bool existingConnection,
                                              out JVector connectionHitPos, out JVector connectionHitDir,
                                              bool findSecondHit, out JVector secondHitPos)
        {
            secondHitPos = JVector.Zero;

            if (!sourceConductive.IsCharged || (sourceConductive.IsInsulated || targConductive.IsInsulated) &&
                !(sourceConductive.IsConductiveBlock && targConductive.IsConductiveBlock &&
                  (sourceConductive.WorldPosition - targConductive.WorldPosition).Length() <= GameConstants.BlockSize)
                )
            {
                connectionHitPos = JVector.Zero;
                // Failure results carry a zero hit position and a direction of One.
                connectionHitDir = JVector.One;
                return ConnectionCheckResult.InvalidPartners;
            }

            JVector start = sourceConductive.WorldPosition;
            JVector diff = targConductive.WorldPosition - start;

            // With radius 5, a new link must be at most 5 long, while an existing link holds up to
            // 8.
            if ((sourceConductive.WorldPosition - targConductive.WorldPosition).Length() >
                (existingConnection ? sourceConductive.radius * 1.6f : sourceConductive.radius))
            {
                connectionHitPos = JVector.Zero;
                connectionHitDir = JVector.One;
                return ConnectionCheckResult.ToLongDistance;
            }

            // The raycast callback gets only the body, normal and fraction, so these fields carry
            // the player rule and the owner to skip.
            _ignorePlayer = !existingConnection;
            raycast_filter_temp = sourceConductive.Owner;
            RigidBody hit;
            JVector normal;
            float hitFraction;
            JVector diffNormalized = JVector.Normalize(diff);
            // The direction is normalized, so the hit point below is start + direction * fraction.
            GameManager.Scene.PhysicsSystem.CollisionSystem.Raycast(start, diffNormalized, CheckConnection_RaycastCallback,
                out hit, out normal, out hitFraction);
            if (hit != null)
            {
                connectionHitPos = start + diffNormalized * hitFraction;
                connectionHitDir = diff;

                if (findSecondHit)
                {
                    // The reverse ray starts at the target and skips the target's own body, so it
                    // finds the far side of whatever blocks the link.
                    raycast_filter_temp = targConductive.Owner;

                    RigidBody hit2;
                    JVector hit2Normal;
                    float hit2Fraction;

                    var targPos = targConductive.WorldPosition;

                    GameManager.Scene.PhysicsSystem.CollisionSystem.Raycast(targPos, diffNormalized * -1f, CheckConnection_RaycastCallback,
                        out hit2, out hit2Normal, out hit2Fraction);
                    if (hit2 != null)
                    {
                        secondHitPos = targPos + diffNormalized * -1f * hit2Fraction;
                    }
                }

                playerHit = (hit.Parent == GameManager.Scene.CurrentPlayer); //better be hit it or the ray is wrong

                // Good only when the first body hit belongs to the target's owner; any other body
                // means something lies in between.
                return hit.Parent == targConductive.Owner ? ConnectionCheckResult.ConnectionGood : ConnectionCheckResult.BodyBetween;
            }
            // A ray that hits nothing is reported the same way as being out of range, so it only
            // counts toward the timeout.
            connectionHitPos = JVector.Zero;
            connectionHitDir = JVector.One;
            return ConnectionCheckResult.ToLongDistance;
        }

        /// <summary>
        /// Clears the link, the charge and any constraints, but leaves the parent's children list
        /// alone. Callers remove the entry themselves or queue the removal.
        /// </summary>
        private void ConnectionLost()
        {
            System.Diagnostics.Debug.Assert(charger_Parent != null);
            charger_Parent = null;
            isCharged = false;
            chargeState = 0;
            if (connConstraint_MinDist != null)
            {
                GameManager.Scene.PhysicsSystem.RemoveConstraint(connConstraint_MinDist);
                GameManager.Scene.PhysicsSystem.RemoveConstraint(connConstraint_MaxDist1);
                GameManager.Scene.PhysicsSystem.RemoveConstraint(connConstraint_MaxDist2);
                connConstraint_MinDist = null;
                connConstraint_MaxDist1 = null;
                connConstraint_MaxDist2 = null;
            }
        }

        /// <summary>
        /// Owner whose body the current ray must pass through: the source for the forward ray and
        /// the target for the reverse ray.
        /// </summary>
        private Entity raycast_filter_temp;

        /// <summary>
        /// Returns true to accept a body as a hit. The player is rejected only for new links, and
        /// the filtered owner is always rejected.
        /// </summary>
        private bool CheckConnection_RaycastCallback(RigidBody body, JVector normal, float fraction)
        {
            return (!(_ignorePlayer && body.Parent == GameManager.Scene.CurrentPlayer) &&
                    body.Parent != raycast_filter_temp);
        }

        /// <summary>
        /// Uses the current distance between the two components as the link length.
        /// </summary>
        private void IAmYourFather(ConductiveComponent parent)
        {
            IAmYourFather(parent, (WorldPosition - parent.WorldPosition).Length());
        }

        /// <summary>
        /// Expects no current parent. When at least one body is dynamic, it adds a minimum and a
        /// maximum constraint at the link length, plus a firmer maximum at 0.8 times the parent's
        /// radius. With radius 5 and length 4.5, the limits are 4.5 and 4.0, so the bodies are
        /// drawn closer.
        /// </summary>
        private void IAmYourFather(ConductiveComponent parent, float _connLength)
        {
            System.Diagnostics.Debug.Assert(charger_Parent == null);

            CurrentDrawMgr.Add(parent.Owner, Owner);

            connectionLength = _connLength;
            // Both owners are assumed to expose a body through ICollidableBodyParent.
            var body = ((ICollidableBodyParent)Owner).Body;
            var parentBody = ((ICollidableBodyParent)parent.Owner).Body;
            if (!body.IsStatic || !parentBody.IsStatic)
            {
                JVector p1 = WorldPosition;
                JVector p2 = parent.WorldPosition;
                connConstraint_MinDist = new PointPointDistance(body, parentBody, p1, p2);
                connConstraint_MinDist.Behavior = PointPointDistance.DistanceBehavior.LimitMinimumDistance;
                connConstraint_MinDist.Distance = connectionLength;
                connConstraint_MinDist.Softness = 0.006f;
                connConstraint_MaxDist1 = new PointPointDistance(
                    body, parentBody, p1, p2);
                connConstraint_MaxDist1.Behavior = PointPointDistance.DistanceBehavior.LimitMaximumDistance;
                connConstraint_MaxDist1.Distance = connectionLength;
                connConstraint_MaxDist1.Softness = 0.02f;

                connConstraint_MaxDist2 = new PointPointDistance(
                    body, parentBody, p1, p2);
                connConstraint_MaxDist2.Behavior = PointPointDistance.DistanceBehavior.LimitMaximumDistance;
                connConstraint_MaxDist2.Distance = parent.radius * 0.8f;
                connConstraint_MaxDist2.Softness = 0.001f;

                GameManager.Scene.PhysicsSystem.AddConstraint(connConstraint_MinDist);
                GameManager.Scene.PhysicsSystem.AddConstraint(connConstraint_MaxDist1);
                GameManager.Scene.PhysicsSystem.AddConstraint(connConstraint_MaxDist2);
            }

            GameManager.SoundManager.QuickStartGeneral3DCue(
                SoundManager.GeneralSound.ElectSpark,
                WorldPosition.Convert(), Vector3.Forward, Vector3.Up, 1f, 0f, false);

            // The parent is set last. Its children list gains this component only on the next
            // Update, through the flag below.
            charger_Parent = parent;

            add_to_parent_charging = true;
        }

        /// <summary>
        /// A pipe is accepted only when there is neither a pipe nor a parent; otherwise the call
        /// does nothing. Charging then happens in Update.
        /// </summary>
        public void ConnectedToPipe(CurrentPipeBlockEntity pipe)
        {
            System.Diagnostics.Debug.Assert(pipe != null);
            if (ConnectedPipe == null && charger_Parent == null)
            {
                ConnectedPipe = pipe;
            }
        }

        /// <summary>
        /// Only the charged flag is cleared. Without a parent, the next Update drains ChargeState
        /// gradually.
        /// </summary>
        public void DisconnectedFromPipe()
        {
            System.Diagnostics.Debug.Assert((ConnectedPipe != null));
            ConnectedPipe = null;
            IsCharged = false;
        }

        /// <summary>
        /// Only records the death; the cleanup runs on the next DisposePhysics or
        /// UpdateConnections.
        /// </summary>
        public void OwnerDied()
        {
            mustHandleOwnerDied = true;
        }

        /// <summary>
        /// ToLongDistance also covers a ray that hit no body at all.
        /// </summary>
        private enum ConnectionCheckResult
        {
            ConnectionGood,
            InvalidPartners,
            ToLongDistance,
            BodyBetween,
        }

        #region save/restore states

        #region array size

        /// <summary>
        /// Short slots: parent ID, pipe ID, then six child IDs, with -1 marking an empty slot.
        /// </summary>
        public static Int16 GetShortLogicStateCount()
        {
            return 8;
        }

        /// <summary>
        /// Float slots: the charge state, then the link length.
        /// </summary>
        public static Int16 GetFloatLogicStateCount()
        {
            return 2;
        }

        #endregion

        #region save restore frame

        public void SaveStates(Int16[] shortStates, float[] floatStates, int shortOffset, int floatOffset)
        {
            floatStates[floatOffset] = ChargeState;
            floatStates[floatOffset + 1] = connectionLength;

            shortStates[shortOffset] = charger_Parent != null ? charger_Parent.ConductiveID : (Int16)(-1);
            shortStates[shortOffset + 1] = ConnectedPipe != null ? ConnectedPipe.BlockID : (Int16)(-1);

            for (int i = 0; i < Max_Children_Count; ++i)
            {
                // Child slots past the end of the children list are written as -1.
                shortStates[shortOffset + 2 + i] = i < children.Count ? children[i].ConductiveID : (Int16)(-1);
            }
        }

        public void SetStates(float frame2Weight, Int16[] shortStates, float[] floatStates, int shortOffsetF1, int shortOffsetF2, int floatOffsetF1,
                              int floatOffsetF2)
        {
            //shortOffsetF1 now points to the beginning of this conductive component
            //shortOffsetF2 now points to the beginning of this conductive component

            //floatOffsetF1 now points to the beginning of this conductive component
            //floatOffsetF2 now points to the beginning of this conductive component

            ChargeState = Entity.Interpolate(floatStates[floatOffsetF1], floatStates[floatOffsetF2], frame2Weight);
            // Interpolates the charge between the two frames, but counts it as charged only at
            // exactly 1, for example when both frames hold 1. Parent and pipe IDs come from frame
            // 1 alone.
            IsCharged = (ChargeState == 1);

            // Matches the parent to the saved ID: attach if there is none, switch if it differs,
            // detach if the ID is -1.
            Int16 newParentId = shortStates[shortOffsetF1];
            ConductiveComponent entToCheck;

            if (newParentId != -1)
            {
                // Link lengths should match across the two frames; if they differ, frame 1's value
                // is used after a warning.
                if (floatStates[floatOffsetF1 + 1] != floatStates[floatOffsetF2 + 1])
                {
                    GameManager.Logger.LogWarning("ConductiveComp", "SetStates", "ConnectionLength different in two frames", 2);
                }
                connectionLength = floatStates[floatOffsetF1 + 1];

                if (charger_Parent == null)
                {
                    if (GameManager.Scene.ConductiveManager.TryGetConductiveByConductiveID(newParentId, out entToCheck))
                    {
                        // After IAmYourFather, the queued add is cancelled and the child is added
                        // directly, so the tree is correct right away. An unknown ID leaves the
                        // component without a parent.
                        IAmYourFather(entToCheck, connectionLength);
                        add_to_parent_charging = false;

                        charger_Parent = entToCheck;
                        charger_Parent.children.Add(this);
                    }
                }
                else if (newParentId != charger_Parent.ConductiveID)
                {
                    // Switching parents detaches fully first, so IAmYourFather again finds no
                    // current parent.
                    charger_Parent.children.Remove(this);
                    CurrentDrawMgr.Remove(charger_Parent.Owner, this.Owner);
                    ConnectionLost();

                    if (GameManager.Scene.ConductiveManager.TryGetConductiveByConductiveID(newParentId, out entToCheck))
                    {
                        IAmYourFather(entToCheck, connectionLength);
                        add_to_parent_charging = false;

                        charger_Parent = entToCheck;
                        charger_Parent.children.Add(this);
                    }
                }
            }
            else
            {
                if (charger_Parent != null)
                {
                    charger_Parent.children.Remove(this);

                    CurrentDrawMgr.Remove(charger_Parent.Owner, this.Owner);
                    ConnectionLost();
                }
            }

            // The pipe is looked up by static ID from frame 1. If the lookup finds no entity, the
            // connected pipe becomes null.
            Int16 pipeToConnectTo = shortStates[shortOffsetF1 + 1];

            if (ConnectedPipe != null && pipeToConnectTo == -1)
            {
                ConnectedPipe = null;
            }
            else if (pipeToConnectTo != -1 && (ConnectedPipe == null || ConnectedPipe.BlockID != pipeToConnectTo))
            {
                OrientedEntity ent;
                GameManager.Scene.TryGetEntityByStaticID(pipeToConnectTo, out ent);

                ConnectedPipe = (ent != null) ? (CurrentPipeBlockEntity)ent : null;
            }
        }

        #endregion

        #endregion

        #region override

        public override string ToString()
        {
            // Shows the charge with one decimal and the ID, for example "ConductiveComp (0.5) 12".
            return "ConductiveComp (" + ChargeState.ToString("0.0") + ") " + ConductiveID;
        }

        #endregion
    }
}
