/*
 * Drives one small flocking nymph with a two-level state machine: an outer graph of modes, each
 * holding an inner graph of behaviour methods. Update reads the shared NymphNode mode flags to
 * pick the outer mode. It runs the current inner state once every decisionCounterSet frames, while
 * Movement runs on every frame. Behaviours steer by writing an offset of self minus target into
 * the static avgX and avgY and calling SetHeadingNormal, and they change state through
 * StateTransition, which also sets targets, speed and decision rate. The leading entries of
 * nymphList form a command flock sized by FindCommandFlockSize; only those enter attack, dragon
 * and multi behaviour, and the rest are sent to water or to wandering.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Tree.List.Environment;
using Tree.List.Tree;
using StateSwitching.StateGraphs;

namespace Tree.List.Nymph {
    /// <summary>
    /// Besides steering, each node carries water from pool locations to leaves that aren't dead,
    /// and in some states adds shots to the shared pixieDustList.
    /// </summary>
    class Baby : NymphNode {
        // ==================== Class Fields ====================
        private static float flockAngle = 0;
        private static float avgX = 0;
        private static float avgY = 0;
        private static float xDist = 0;
        private static float yDist = 0;

        private static Random random = new Random();
        /// <summary>
        /// Frames between decision ticks in most states. StateTransition resets decisionCounterSet
        /// to this on each change, and only Dragon Mode (10) and Multi Mode (1) override it.
        /// </summary>
        private const byte deciscionCounterNorm = 20;
        private byte decisionCounterSet = deciscionCounterNorm;
        private Vector3 tempTarget = Vector3.Zero;

        /// <summary>
        /// Amount passed to setWater each time a leaf is watered.
        /// </summary>
        private float waterAmount = 1.75f;
        private byte decisionCounter = 0;
        
        /// <summary>
        /// Index into nymphList of the node being followed. FormDragon sets it to this node's own
        /// index minus one, which links the flock into a chain.
        /// </summary>
        private int myLeader;
        /// <summary>
        /// Index into enemyList chosen by Defence. AttackFormation checks it against the list's
        /// current size before using it.
        /// </summary>
        private int targetIndex;
        /// <summary>
        /// Set by GotoLocation once the node is within about 316 units of its target; FetchWater
        /// and DeliverWater act on it and clear it on their next tick.
        /// </summary>
        private bool reachedLocation;
        /// <summary>
        /// True once a pool location is the target, so re-entering Fetch Water keeps heading to the
        /// same pool. Entering Deliver Water clears it.
        /// </summary>
        private bool waterTarget;
        private int timeMarker;
        private int commandFlockSize; // Number of NymphNodes directly under the Game3D's command.

        // FSM Structures for this particular NymphNode
        private FSMStructure<FSMStructure<State>> FSMpersonality = new FSMStructure<FSMStructure<State>>();
        /// <summary>
        /// Each mode lists the behaviour methods it can run, and the same method, such as
        /// ReturnToBase, appears as a separate state in several modes.
        /// </summary>
        private FSMStructure<State> FSMwanderMode = new FSMStructure<State>();
        private FSMStructure<State> FSMwaterMode = new FSMStructure<State>();
        private FSMStructure<State> FSMdaisyChainMode = new FSMStructure<State>();
        private FSMStructure<State> FSMattackMode = new FSMStructure<State>();
        private FSMStructure<State> FSMdefenceMode = new FSMStructure<State>();
        // ======================================================


        public Baby(Vector2 location) {
            // One time in five the leader is index 0, otherwise any index in nymphList;
            // random.Next gives 0 when the list is empty.
            loc = location;
            speed = 0.5f;
            normSpeed = 0.6f;
            angle = (float)(random.Next(360) * Math.PI / 180.0);
            if (random.Next(5) == 0) {
                myLeader = 0;
            }
            else {
                myLeader = random.Next(nymphList.Count);
            }


            // ====================
            // Set up state tables.
            // ====================
            FSMwanderMode.AddState(new DelegateNode(new State(Wander)), "Wander");
            FSMwanderMode.AddState(new DelegateNode(new State(FollowALeader)), "Follow Leader");
            FSMwanderMode.AddState(new DelegateNode(new State(FetchWater)), "Fetch Water");
            FSMwanderMode.AddState(new DelegateNode(new State(DeliverWater)), "Deliver Water");
            FSMwanderMode.AddState(new DelegateNode(new State(ReturnToBase)), "Return To Base");

            // Water Mode.
            FSMwaterMode.AddState(new DelegateNode(new State(FetchWater)), "Fetch Water");
            FSMwaterMode.AddState(new DelegateNode(new State(DeliverWater)), "Deliver Water");
            FSMwaterMode.AddState(new DelegateNode(new State(ReturnToBase)), "Return To Base");

            // Daisy Chain Mode.
            FSMdaisyChainMode.AddState(new DelegateNode(new State(FormDragon)), "Form Dragon Mode");
            FSMdaisyChainMode.AddState(new DelegateNode(new State(Dragon)), "Dragon Mode");
            FSMdaisyChainMode.AddState(new DelegateNode(new State(ReturnToBase)), "Return To Base");

            // Attack Mode.
            FSMattackMode.AddState(new DelegateNode(new State(FlockToMomma)), "Flock To Momma");
            FSMattackMode.AddState(new DelegateNode(new State(MultiMode)), "Multi Mode");
            FSMattackMode.AddState(new DelegateNode(new State(ReturnToBase)), "Return To Base");

            // Defence Mode.
            FSMdefenceMode.AddState(new DelegateNode(new State(Defence)), "Defence");
            FSMdefenceMode.AddState(new DelegateNode(new State(AttackFormation)), "Attack Formation");
            FSMdefenceMode.AddState(new DelegateNode(new State(StraffingPattern)), "Straffing Pattern");
            FSMdefenceMode.AddState(new DelegateNode(new State(Wander)), "Wander");
            FSMdefenceMode.AddState(new DelegateNode(new State(ReturnToBase)), "Return To Base");


            // Link, each mode's, states to one another within their series.
            FSMwaterMode.LinkAllTransitions();
            FSMwanderMode.LinkAllTransitions();
            FSMdaisyChainMode.LinkAllTransitions();
            FSMdefenceMode.LinkAllTransitions();
            FSMattackMode.LinkAllTransitions();


            // Add the modes in a graph and connect them with edges.
            FSMpersonality.AddState(new FSMStructNode<State>(FSMwanderMode), "Wander Meta");
            FSMpersonality.AddState(new FSMStructNode<State>(FSMwaterMode), "Water Meta");
            FSMpersonality.AddState(new FSMStructNode<State>(FSMdaisyChainMode), "Daisy Chain Meta");
            FSMpersonality.AddState(new FSMStructNode<State>(FSMattackMode), "Attack Meta");
            FSMpersonality.AddState(new FSMStructNode<State>(FSMdefenceMode), "Defence Meta");
            FSMpersonality.LinkAllTransitions();


            // Start the state machine.
            StateTransition("Wander");
        }



        public override float Scale() {
            return 0.5f;
        }


        public override void Rotate(float directionForce) {
        }

        /// <summary>
        /// Math.Atan of y/x yields only angles between -π/2 and π/2, and a zero y gives 0.
        /// </summary>
        public override void Rotate(float xValue, float yValue) {
            if (yValue != 0) {
                angle = (float)Math.Atan(yValue/xValue);
            }
            else {
                angle = 0.0f;
            }
        }
        // Computes the number of NymphNodes under "command".
        private void FindCommandFlockSize() {
            // Example: 60 nodes give 10, and 24 nodes give 4, which is raised to 5. With 5 nodes,
            // the minimum of 5 would cover the whole list, so the size drops to 1.
            commandFlockSize = NymphNode.nymphList.Count/6;
            if(commandFlockSize <= 5) {
                commandFlockSize = 5;
            }
            // If for some reason it cannot break up the flock.
            if(commandFlockSize >= NymphNode.nymphList.Count) {
                commandFlockSize = 1;
            }
        }

        public override void Update(GameTime gameTime) {
            updateTime = gameTime.ElapsedGameTime.Milliseconds;

            // Meta state tracking.
            if (NymphNode.wanderMode) {
                FSMpersonality.TransitionTo("Wander Meta");
            }
            else if(NymphNode.summonMode) {
                FindCommandFlockSize();
                // Command-flock membership depends on position in nymphList, so reordering that
                // list changes which nodes attack. The inner state is reset only when the mode is
                // first entered, so a running attack isn't restarted every frame.
                if(NymphNode.nymphList.IndexOf(this) < commandFlockSize) {
                    if(FSMpersonality.CurrentState.StateName != "Attack Meta") {
                        FSMpersonality.TransitionTo("Attack Meta");
                        FSMattackMode.TransitionTo("Flock To Momma");
                    }
                }
                else {
                    // Nodes outside the command flock are sent to water or to wandering with even
                    // odds on each frame this flag stays set.
                    Random rand = new Random();
                    if (rand.Next(2) == 1) {
                        FSMpersonality.TransitionTo("Water Meta");
                    }
                    else {
                        FSMpersonality.TransitionTo("Wander Meta");
                    }
                }
            }
            else if(NymphNode.dragonMode) {
                FindCommandFlockSize();
                if(NymphNode.nymphList.IndexOf(this) < commandFlockSize) {
                    if(FSMpersonality.CurrentState.StateName != "Daisy Chain Meta") {
                        FSMpersonality.TransitionTo("Daisy Chain Meta");
                        ((FSMStructNode<State>)(FSMpersonality.CurrentState)).structure.TransitionIncrement();
                    }
                }
                else {
                    Random rand = new Random();
                    if (rand.Next(2) == 1) {
                        FSMpersonality.TransitionTo("Water Meta");
                    }
                    else {
                        FSMpersonality.TransitionTo("Wander Meta");
                    }
                }
            }
            else if(NymphNode.waterMode) {
                if(FSMpersonality.CurrentState.StateName != "Water Meta") {
                    FSMpersonality.TransitionTo("Water Meta");
                    // Water mode starts at Deliver Water. A node not carrying water is passed on
                    // to Fetch Water by DeliverWater on its next tick.
                    StateTransition("Deliver Water");
                }
            }
            else if(NymphNode.defendMode) {
                if(FSMpersonality.CurrentState.StateName != "Defence Meta") {
                    FSMpersonality.TransitionTo("Defence Meta");
                    ((FSMStructNode<State>)(FSMpersonality.CurrentState)).structure.TransitionIncrement();
                }
            }
            else if(NymphNode.multiMode) {
                FindCommandFlockSize();
                if(NymphNode.nymphList.IndexOf(this) < commandFlockSize) {
                    // This is requested every frame, but StateTransition does nothing while Multi
                    // Mode is already current.
                    StateTransition("Multi Mode");
                    if(FSMpersonality.CurrentState.StateName != "Attack Meta") {
                        FSMpersonality.TransitionTo("Attack Meta");
                        ((FSMStructNode<State>)(FSMpersonality.CurrentState)).structure.TransitionIncrement();
                    }
                }
                else {
                    FSMpersonality.TransitionTo("Water Meta");
                }
            }

            // With decisionCounterSet at 20, the state logic first runs on frame 21 and then every
            // 20 frames, because the counter is reset to 0 and then incremented to 1 in the same
            // frame. With a setting of 1 it runs every frame.
            if (decisionCounter >= decisionCounterSet) {
                if(shootCounter > 0) {
                    --shootCounter;
                }

                // fireAngle defaults to the heading, so states that don't aim shoot straight
                // ahead.
                fireAngle = angle;
                FSMpersonality.Update();
                decisionCounter = 0;
            }
            // Movement uses whatever angle and speed the last decision tick left.
            Movement(1.0f);
            decisionCounter = (byte)(decisionCounter + 1);
        }

        protected override void CheckBounds() {
            // Leaving an area twice the size of the level borders, on any side, sends the node
            // home.
            if (loc.X < LevelBorders.worldMinX * 2) {
                StateTransition("Return To Base");
            }
            else if(loc.X > LevelBorders.worldMaxX * 2) {
                StateTransition("Return To Base");
            }
            else if (loc.Y < LevelBorders.worldMinY * 2) {
                StateTransition("Return To Base");
            }
            else if(loc.Y > LevelBorders.worldMaxY * 2) {
                StateTransition("Return To Base");
            }
        }

        /// <summary>
        /// Asking for the inner state that is already current does nothing, so setup such as
        /// picking a leaf or pool runs only on an actual change. A name with no case is ignored.
        /// Some cases move the outer machine to Water Meta instead of changing the inner state.
        /// </summary>
        private void StateTransition(String transitionState) {
            FindCommandFlockSize();

            if (transitionState != (((FSMStructNode<State>)(FSMpersonality.CurrentState)).structure.CurrentState.StateName)) {
                // The decision rate returns to normal on every change unless the case below sets
                // it.
                decisionCounterSet = deciscionCounterNorm;
                switch(transitionState) {
                    case "Attack Formation":
                            ((FSMStructNode<State>)(FSMpersonality.CurrentState)).structure.TransitionTo(transitionState);
                        break;
                    case "Defence":
                            ((FSMStructNode<State>)(FSMpersonality.CurrentState)).structure.TransitionTo(transitionState);
                        break;
                    case "Deliver Water":
                        ((FSMStructNode<State>)(FSMpersonality.CurrentState)).structure.TransitionTo(transitionState);
                        // FindRandomLeaf stores the leaf index in target.Z. The X and Y set here
                        // are raw leaf coordinates, which DeliverWater replaces with scaled,
                        // Y-negated ones on its first tick.
                        Vector2 deliverLoc = FindRandomLeaf(0);
                        target.X = deliverLoc.X;
                        target.Y = deliverLoc.Y;
                        waterTarget = false;
                        break;
                    case "Dragon Mode":
                        decisionCounterSet = 10;
                        ((FSMStructNode<State>)(FSMpersonality.CurrentState)).structure.TransitionTo(transitionState);
                        break;
                    case "Fetch Water":
                        // A node already carrying water skips fetching and is sent, through a
                        // recursive call, to Deliver Water.
                        if(carryingWater) {
                            StateTransition("Deliver Water");
                        }
                        else {
                            ((FSMStructNode<State>)(FSMpersonality.CurrentState)).structure.TransitionTo(transitionState);
                            // An existing pool target is kept, so a node bounced between states
                            // keeps heading to the same pool.
                            if(!waterTarget) {
                                Vector2 randLoc = NymphNode.environment.waterPool[random.Next(NymphNode.environment.waterPool.Length)].Location;
                                target.X = randLoc.X;
                                target.Y = randLoc.Y;
                                waterTarget = true;
                            }
                        }
                        break;
                    case "Flock To Momma":
                        speed = 1.0f;
                        if(NymphNode.nymphList.IndexOf(this) < commandFlockSize) {
                            ((FSMStructNode<State>)(FSMpersonality.CurrentState)).structure.TransitionTo(transitionState);
                        }
                        else {
                            FSMpersonality.TransitionTo("Water Meta");
                        }
                        break;
                    case "Follow Leader":
                        ((FSMStructNode<State>)(FSMpersonality.CurrentState)).structure.TransitionTo(transitionState);
                        myLeader = random.Next(NymphNode.nymphList.Count);
                        break;
                    case "Form Dragon":
                        if(NymphNode.nymphList.IndexOf(this) < commandFlockSize) {
                            ((FSMStructNode<State>)(FSMpersonality.CurrentState)).structure.TransitionTo(transitionState);
                        }
                        else {
                            FSMpersonality.TransitionTo("Water Meta");
                        }
                        break;
                    case "Multi Mode":
                        if(NymphNode.nymphList.IndexOf(this) < commandFlockSize) {
                            // The value 1 makes the node copy node 0 on every frame.
                            decisionCounterSet = deciscionCounterNorm - 19;
                            ((FSMStructNode<State>)(FSMpersonality.CurrentState)).structure.TransitionTo(transitionState);
                        }
                        else {
                            FSMpersonality.TransitionTo("Water Meta");
                        }
                        break;
                    case "Return To Base":
                        ((FSMStructNode<State>)(FSMpersonality.CurrentState)).structure.TransitionTo(transitionState);
                        break;
                    case "Straffing Pattern":
                        ((FSMStructNode<State>)(FSMpersonality.CurrentState)).structure.TransitionTo(transitionState);
                        break;
                    case "Wander":
                        ((FSMStructNode<State>)(FSMpersonality.CurrentState)).structure.TransitionTo(transitionState);
                        // A node outside the command flock clears the shared wanderMode flag when
                        // it starts wandering, so Update stops forcing Wander Meta on all nodes.
                        if (NymphNode.nymphList.IndexOf(this) >= commandFlockSize) {
                            NymphNode.wanderMode = false;
                        }
                        break;
                }
            }
        }

        // I don't know how "kosher" this is in terms of the FSM design.
        // I'm hoping this is enough to be seen as correct or, at least,
        // justified? I think correctly, meaning that the "Flock To Momma"
        // state is really just part of the "Attack Mode" meta-state but 
        // having to use the speed and avgX and avgY to do so feels.. hackish,
        // for lack of a better term.
        private void FlockToMomma() {
            // The node moves at 2.5 times normal speed toward node 0 and switches to Multi Mode
            // once within about 447 units, a squared distance of 200000. Offsets are truncated to
            // whole numbers before squaring.
            speed = normSpeed * 2.5f;

            xDist = (int)(loc.X - NymphNode.nymphList[0].Location().X);
            yDist = (int)(loc.Y - NymphNode.nymphList[0].Location().Y);
            if(xDist*xDist + yDist*yDist < 200000) {
                StateTransition("Multi Mode");
            }
            else {
                avgX = xDist;
                avgY = yDist;
            }

            SetHeadingNormal();
        }

        private void FollowALeader() {
            if(NymphNode.waterMode) {
                StateTransition("Fetch Water");
                return;
            }

            speed = normSpeed;

            // This is the offset from the leader. Within about 316 units the node makes a random
            // choice and doesn't update avgX and avgY.
            xDist = (int)(loc.X - NymphNode.nymphList[myLeader].Location().X);
            yDist = (int)(loc.Y - NymphNode.nymphList[myLeader].Location().Y);
            
            if (random.Next(1000) == 0) {
                StateTransition("Wander");
            }
            if (xDist * xDist + yDist * yDist < 100000) {
                if(NymphNode.defendMode) {
                    StateTransition("Defence");
                }
                else {
                    // Each outcome has equal odds: wander, pick a new leader, or try for water,
                    // which succeeds one time in ten, so about 3% of close ticks.
                    int randState = random.Next(3);
                    switch(randState) {
                        case 0:
                            StateTransition("Wander");
                            break;
                        case 1:
                            myLeader = random.Next(NymphNode.nymphList.Count);
                            break;
                        case 2:
                            if(random.Next(10) == 0) {
                                StateTransition("Fetch Water");
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            else {
                avgX = xDist;
                avgY = yDist;
            }
            SetHeadingNormal();

            // Slight uncertainty.
            angle += (random.Next(11) - 5) / 10.0f;
            CheckWaterDelivery();
        }

        private void ReturnToBase() {
            speed = normSpeed;
            // Base is the point (0, 1000), and the offset to it is truncated to whole numbers.
            xDist = (int)loc.X;
            yDist = (int)(loc.Y-1000);
            random.Next(1000);
            if (xDist * xDist + yDist * yDist < 100000) {

                if(NymphNode.defendMode) {
                    StateTransition("Defence");
                }
                else {
                    // At base, outside defence, the node picks Wander or Fetch Water with even
                    // odds.
                    int randState = random.Next(2);
                    switch(randState) {
                        case 0:
                            StateTransition("Wander");
                            break;
                        case 1:
                            StateTransition("Fetch Water");
                            break;
                        default:
                            break;
                    }
                }
            }
            else {
                avgX = xDist;
                avgY = yDist;
            }

            SetHeadingNormal();

            // Slight uncertainty.
            angle += (random.Next(11) - 5) / 10.0f;
            CheckWaterDelivery();
        }


        private void Defence() {
            float currentMin = 400001; // Arbitrary value greater than 400000 (The Min Distance).
            speed = normSpeed;

            // Negating the current heading's direction makes SetHeadingNormal keep roughly the
            // same angle before the jitter.
            avgX = -(float)Math.Cos(angle);
            avgY = -(float)Math.Sin(angle);

            if(random.Next(0,15) == 0) {
                StateTransition("Wander");
            }

            // The loop keeps the nearest enemy within about 632 units, a squared distance of
            // 400000. The first qualifying enemy switches the node to Straffing Pattern; a closer
            // one found later only updates targetIndex, since that state is already current by
            // then.
            for(int i = 0; i < NymphNode.enemyList.Count; i++) {
                xDist = loc.X - NymphNode.enemyList[i].XLocation;
                yDist = loc.Y - NymphNode.enemyList[i].YLocation;
                float distanceToTarget = xDist*xDist + yDist*yDist;
                if(distanceToTarget < currentMin) {
                    currentMin = distanceToTarget;
                    if(currentMin < 400000) {
                        StateTransition("Straffing Pattern");
                        targetIndex = i;
                    }
                }
            }

            SetHeadingNormal();

            // Slight uncertainty.
            angle += (random.Next(11) - 5) / 5.0f;
            CheckWaterDelivery();
        }

        private void Wander() {
            if(NymphNode.waterMode) {
                StateTransition("Fetch Water");
                return;
            }

            speed = normSpeed;

            avgX = -(float)Math.Cos(angle);
            avgY = -(float)Math.Sin(angle);

            // One tick in five follows a leader. Otherwise one in five of the remaining ticks, 4
            // in 25 overall, heads for water, and the pool target written afterwards replaces any
            // target that was kept.
            if(random.Next(0, 5) == 0) {
                StateTransition("Follow Leader");
            }
            else if(random.Next(5) == 0) {
                StateTransition("Fetch Water");
                Vector2 randLoc = NymphNode.environment.waterPool[random.Next(NymphNode.environment.waterPool.Length)].Location;
                target.X = randLoc.X;
                target.Y = randLoc.Y;
            }

            SetHeadingNormal();

            // Slight uncertainty.
            angle += (random.Next(11) - 5) / 50.0f;
            CheckWaterDelivery();
        }

        private void AttackFormation() {

            // Sine and cosine are swapped here compared with Wander; the pair serves as the
            // reference direction for the turn test below.
            avgX = (float)Math.Sin(angle);
            avgY = (float)Math.Cos(angle);

            // A target index past the end of the list, or an enemy with no health left, sends the
            // node back to Follow Leader.
            if(NymphNode.enemyList.Count <= targetIndex || NymphNode.enemyList[targetIndex].Health <= 0) {
                StateTransition("Follow Leader");
                return;
            }

            xDist = loc.X - NymphNode.enemyList[targetIndex].XLocation;
            yDist = loc.Y - NymphNode.enemyList[targetIndex].YLocation;
            int distance = (int)Math.Sqrt(xDist * xDist + yDist * yDist);

            if (distance > 4000) {
                StateTransition("Follow Leader");
            }
            else if (distance == 0) {
                flockAngle = 0;
            }
            else {
                // Only the sign of flockAngle is used, to pick the turn direction. The turn grows
                // with distance: at 1000 units, a positive result adds 0.51 radians.
                flockAngle = (float)((avgX * xDist - avgY * yDist) / distance);
            }
            if (flockAngle > 0) {
                angle += 0.0005f * distance + 0.01f;
            }
            else if (flockAngle < 0) {
                angle -= 0.0005f * distance - 0.01f;
            }
            if(targetIndex < NymphNode.enemyList.Count && NymphNode.enemyList[targetIndex] != null) {
                xDist = NymphNode.enemyList[targetIndex].Location().X - loc.X;
                yDist = NymphNode.enemyList[targetIndex].Location().Y - loc.Y;
                // A zero x offset is replaced by a tiny value to avoid dividing by zero. Adding π
                // when x is negative turns the Atan result into a full-circle aim at the enemy.
                if(xDist == 0) {
                    xDist = 0.0000000001f;
                }
                fireAngle = (float)Math.Atan(yDist/xDist);
                if(xDist < 0) {
                    fireAngle = fireAngle + (float)Math.PI;
                }
                --shootCounter;
            }
            // A shot is added on every call, even after a transition requested above.
            NymphNode.pixieDustList.Add(Shoot());
   
        }

        private void StraffingPattern() {
            // Dropping defendMode requests Wander, but the rest of this call still runs.
            if(!NymphNode.defendMode) {
                StateTransition("Wander");
            }
            
            speed = normSpeed;

            // One tick in a hundred returns to Defence to pick the nearest enemy again; otherwise
            // the attack logic runs.
            if(random.Next(100) == 1) {
                StateTransition("Defence");
            }
            else {
                AttackFormation();
            }
            CheckWaterDelivery();
        }

        private void Dragon() {
            // The node steers toward target, then replaces it with the leader's target saved on
            // the previous tick. Each node therefore traces its leader's path one decision tick
            // behind, which forms the chain.
            xDist = (int)(loc.X - target.X);
            yDist = (int)(loc.Y - target.Y);
            avgX = xDist;
            avgY = yDist;
            SetHeadingNormal();
            // Speed stays just above 1. The extra term shrinks with distance; offsets of zero count
            // as one unit, giving at most 1.05.
            speed = 1.0f + (float)(0.05f/Math.Max(1, Math.Sqrt(xDist*xDist + yDist*yDist)));
            target = tempTarget;
            tempTarget = NymphNode.nymphList[myLeader].target;


            // Dragons breath fire.
            if (NymphNode.targetHit.X != 0 || NymphNode.targetHit.Y != 0) {
                NymphNode.targetLocation.X = NymphNode.targetHit.X - loc.X;
                NymphNode.targetLocation.Y = NymphNode.targetHit.Y - loc.Y;
                shootCounter = shootCounter - 2;
                if(NymphNode.targetLocation.X == 0) {
                    NymphNode.targetLocation.X = 0.0000000001f;
                }

                fireAngle = (float)Math.Atan(NymphNode.targetLocation.Y / NymphNode.targetLocation.X);
                if (NymphNode.targetLocation.X < 0) {
                    fireAngle += (float)Math.PI;
                }
                NymphNode.pixieDustList.Add(ShootMomentumLess());

                // The node at the last command-flock index clears the shared hit, so no more shots
                // fire until targetHit is set again.
                if (this == NymphNode.nymphList[commandFlockSize-1]) {
                    NymphNode.targetHit = Vector2.Zero;
                    NymphNode.targetLocation = Vector2.Zero;
                }
            }
            CheckWaterDelivery();
        }

        private void MultiMode() {
            if(shootCounter > 0) {
                shootCounter = shootCounter + 0.75f;
            }

            // The node copies movement and aim from node 0 each frame, so command-flock members
            // move and fire in step with it. It fires only while node 0's target.Z isn't -10, the
            // value FormDragon writes.
            momentum = NymphNode.nymphList[0].GetMomentum;
            speed = NymphNode.nymphList[0].GetSpeed;
            angle = NymphNode.nymphList[0].Angle();
            fireAngle = NymphNode.nymphList[0].FireAngle;
            if(NymphNode.nymphList[0].target.Z != -10) {
                NymphNode.pixieDustList.Add(Shoot());
            }
        }

        // Fetch water from the pool of water.
        private void FetchWater() {
            // An arrival flagged by GotoLocation on the previous tick moves the node to Deliver
            // Water. carryingWater is not set in this method.
            if(reachedLocation) {
                reachedLocation = false;
                StateTransition("Deliver Water");
                return;
            }

            // Outside water mode, one tick in five abandons the trip.
            if(!NymphNode.waterMode && random.Next(5) == 0) {
                StateTransition("Wander");
            }

            GotoLocation();
        }

        private void FormDragon() {
            // The node follows the one just before it in nymphList. It starts both target and
            // tempTarget at that node's position with Z set to -10, then moves on to Dragon Mode.
            speed = 1.0f;
            myLeader = NymphNode.nymphList.IndexOf(this) - 1;
            target.X = NymphNode.nymphList[myLeader].Location().X;
            target.Y = NymphNode.nymphList[myLeader].Location().Y;
            target.Z = -10;
            tempTarget = target;
            StateTransition("Dragon Mode");
        }

        private void DeliverWater() {
            // A node holding no water goes back to fetching.
            if(!carryingWater) {
                StateTransition("Fetch Water");
                return;
            }

            if(reachedLocation) {
                if(NymphNode.waterMode) {
                    StateTransition("Fetch Water");
                }
                else {
                    StateTransition("Follow Leader");
                }
                reachedLocation = false;

                // Clamping keeps the stored leaf index within the list. An empty list makes it -1,
                // which the check on the next line skips.
                if(target.Z >= NymphNode.leafList.Count) {
                    target.Z = NymphNode.leafList.Count - 1;
                }
                // Only a leaf that isn't dead at the stored index is watered on arrival.
                if(target.Z >= 0 && carryingWater && NymphNode.leafList[(int)target.Z].State != states.Dead) {
                    NymphNode.leafList[(int)target.Z].setWater(waterAmount);
                    DropWater();
                }
            }
            else {
                if (target.Z >= NymphNode.leafList.Count) {
                    target.Z = NymphNode.leafList.Count-1;
                }
                if(target.Z >= 0) {
                    // Leaf coordinates are scaled, and Y is negated, to give world coordinates;
                    // CheckWaterDelivery uses the same conversion.
                    target.X = NymphNode.leafList[(int)target.Z].getLocation().X * NymphNode.treeScaleFactor;
                    // Y Value is occasionally erroneously returned but only if the tree has been scaled.
                    target.Y = -(NymphNode.leafList[(int)target.Z].getLocation().Y * NymphNode.treeScaleFactor);
                }

                if (!NymphNode.waterMode && random.Next(5) == 0) {
                    StateTransition("Wander");
                }

                GotoLocation();
            }
        }

        private void GotoLocation() {
            speed = normSpeed;

            // The arrival threshold is a squared distance of 100000, about 316 units, with offsets
            // truncated to whole numbers.
            xDist = (int)(loc.X - target.X);
            yDist = (int)(loc.Y - target.Y);


            if ((xDist * xDist + yDist * yDist) < 100000) {
                reachedLocation = true;
            }
            else {
                avgX = xDist;
                avgY = yDist;
            }
            SetHeadingNormal();
        }

        private Vector2 FindRandomLeaf(int tries) {
            // The method makes up to 11 random picks, with tries running from 0 to 10, looking for
            // a leaf that isn't dead; on success target.Z holds its index. An empty list, or 11
            // dead picks, returns (0, 0) and leaves target.Z unchanged.
            if(NymphNode.leafList.Count <= 0) {
                return new Vector2(0, 0);
            }
            else {
                int randomLeafIndex = random.Next(NymphNode.leafList.Count);
                if (NymphNode.leafList[randomLeafIndex].State != states.Dead) {
                    target.Z = randomLeafIndex;
                    return NymphNode.leafList[randomLeafIndex].getLocation();
                }
                else {
                    if(tries < 10) {
                        return FindRandomLeaf(tries + 1);
                    }
                    else {
                        return new Vector2(0, 0);
                    }
                }
            }
        }
            
        private void CheckWaterDelivery() {
            // Every leaf that isn't dead and lies within a radius-dependent range is watered. The
            // range is 1000r/(1+r²), clamped to 1..10 and multiplied by 75, so 75 to 750 units.
            // For example, r = 2 gives 400, clamped to 10, so 750; r = 0 gives 75.
            if (carryingWater) {
                for (int i = 0; i < NymphNode.leafList.Count; i++) {
                    float range = (1000 * NymphNode.leafList[i].getRadius()) / (1 + NymphNode.leafList[i].getRadius() * NymphNode.leafList[i].getRadius());
                    if (range > 10) { //not too large
                        range = 10;
                    }
                    else if (range < 1) { //not too small
                        range = 1;
                    }
                    range = range * 75;

                    // carryingWater is checked again for each leaf, so a DropWater call that
                    // clears it stops later leaves from being watered.
                    if (Vector2.Distance(this.loc,
                                         new Vector2(NymphNode.leafList[i].getLocation().X,
                                                     -NymphNode.leafList[i].getLocation().Y)*NymphNode.treeScaleFactor
                                        ) 
                        < range 
                        && 
                        NymphNode.leafList[i].State != states.Dead && carryingWater) {
                        NymphNode.leafList[i].setWater(waterAmount);
                        DropWater();
                    }
                }
            }
        }

        /// <summary>
        /// Turns an offset of self minus target in avgX and avgY into the angle that points back
        /// toward the target. For negative avgX, Atan already gives that angle; for positive avgX,
        /// π is added. For zero avgX, a huge multiplier makes Atan return nearly ±π/2, opposite to
        /// avgY's sign. Example: avgX = 3 and avgY = 0 put the target to the left and give π.
        /// </summary>
        private void SetHeadingNormal() {
            if (avgX < 0) {
                angle = (float)Math.Atan(avgY / avgX);
            }
            else if (avgX == 0) {
                angle = (float)Math.Atan(-avgY * 999999999);
            }
            else {
                angle = (float)Math.Atan(avgY / avgX) + (float)Math.PI;
            }
        }
    }
}
