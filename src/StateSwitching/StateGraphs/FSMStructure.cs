/*
 * Keeps a list of named nodes, one of them current, and moves between them along each node's own
 * link list. Nodes are registered with AddState or BuildFSMStructure, and links are added or
 * removed by node or by name. Update calls Invoke on whichever node is current. Every move except
 * TransitionDecrement records the node being left, either in a bounded stack of earlier nodes or
 * in a single previous-node field, as UseStack chooses, so that TransitionDecrement can step back.
 */
using System;
using System.Collections.Generic;

namespace StateSwitching.StateGraphs
{
    class FSMStructure<type>
    {
        /// <summary>
        /// Must not run before a node is current, since currentState stays null until AddState or
        /// BuildFSMStructure sets it.
        /// </summary>
        public void Update()
        {
            currentState.Invoke();
        }

        public void BuildFSMStructure(List<FSMNode> FSMNodes)
        {
            // Keeps the caller's list object, not a copy, so later changes made through either
            // reference are shared, and any nodes added before are dropped.
            States = FSMNodes;
            // The first entry becomes the start node, so an empty list throws here.
            currentState = FSMNodes[0];
        }

		public void AddState(FSMNode State, string StateName)
		{
            // Duplicates are found by reference. A node already present keeps its old name and is
            // not added again.
            bool StateExists = false;
            foreach(FSMNode existingState in States)
            {
                if (existingState == State)
                {
                    StateExists = true;
                }
            }
            if(!StateExists)
            {
                State.StateName = StateName;
			    States.Add(State);
            }
            // Only the first node ever added becomes current this way. Later additions leave the
            // current node alone.
            if (States.Count == 1)
            {
                currentState = States[0];
            }
		}

        /// <summary>
        /// The target is appended even if it is already linked, so a target can appear more than
        /// once in a node's links.
        /// </summary>
        public void AddTransition(FSMNode State, FSMNode transition)
        {
            foreach (FSMNode state in States)
            {
                if (state == State)
                {
                    state.StateTransitions.Add(transition);
                }
            }
        }

        public void AddTransition(string State, FSMNode transition)
        {
            foreach (FSMNode state in States)
            {
                if (state.StateName == State)
                {
                    state.StateTransitions.Add(transition);
                }
            }
        }

        /// <summary>
        /// Both names are resolved among the registered nodes. If either name matches no node,
        /// nothing is added, and every node sharing a source name gets the link.
        /// </summary>
        public void AddTransition(string State, string transition)
        {
            foreach (FSMNode state in States)
            {
                if (state.StateName == State)
                {
                    foreach (FSMNode state2 in States)
                    {
                        if(state2.StateName == transition)
                        {
                             state.StateTransitions.Add(state2);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each node gets every node as a link, itself included, in registration order. A node that
        /// had no links before will then move to the first registered node on TransitionIncrement.
        /// Existing links are kept, so a repeated call adds repeats.
        /// </summary>
        public void LinkAllTransitions()
        {
            foreach (FSMNode state in States)
            {
                foreach (FSMNode toBeTransition in States)
                {
                    state.StateTransitions.Add(toBeTransition);
                }
            }
        }

        /// <summary>
        /// List.Remove drops only the first occurrence, so a target linked twice stays linked once.
        /// </summary>
        public void UnlinkTransition(string State, string transition)
        {
            foreach (FSMNode state in States)
            {
                if (state.StateName == State)
                {
                    foreach (FSMNode state2 in States)
                    {
                        if (state2.StateName == transition)
                        {
                            state.StateTransitions.Remove(state2);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns false when the name is already current or when no link of the current node has
        /// that name. Otherwise it moves to the first matching link and returns true. Example:
        /// current A with links [B, C, B] and name B moves to the first B.
        /// </summary>
        public bool TransitionTo(string StateName)
        {
            bool TransitionHappened = false;
            
            if(StateName != currentState.StateName)
            {
                for(int i = 0;i < currentState.StateTransitions.Count;i++)//each state in currentstatetransitions[i] is a kind of transition
                {
                    if(currentState.StateTransitions[i].StateName == StateName)
                    {
                        int max = currentState.StateTransitions.Count;

                        StackPushTransition(currentState.StateTransitions[i]);
                        TransitionHappened = true;
                        // Setting i to the count ends the loop after the first match.
                        i = max;
                    }
                }
            }
            return TransitionHappened;
        }

        public void TransitionIncrement()
        {
            // Always moves to the first link. A state with no links stays where it is.
            if (currentState.StateTransitions.Count > 0)
                StackPushTransition(currentState.StateTransitions[0]); //just move forward by one simply from the list!!A little arbitrary though!
        }

        /// <summary>
        /// Returns to the node recorded by the last move. In stack mode each call pops one step
        /// further back until the stack is empty. Otherwise previousState is not cleared, so
        /// repeated calls keep landing on the same node.
        /// </summary>
        public void TransitionDecrement()
        {
            if (useStack)
            {
                if (previousStates.Count > 0)
                {
                    currentState = previousStates.Pop();
                }
            }
            else
            {
                if (previousState != null)
                {
                    currentState = previousState;
                }
            }
        }

        public void TransitionToLast()
        {
            if (currentState.StateTransitions.Count > 0)
                StackPushTransition(currentState.StateTransitions[currentState.StateTransitions.Count - 1]);
        }

        /// <summary>
        /// The count check only blocks moves from a node with no links. Each caller passes one of
        /// those links, so the check holds for them.
        /// </summary>
        private void StackPushTransition(FSMNode newState)
        {
            if (currentState.StateTransitions.Count > 0)
            {
                if (useStack)
                {
                    previousStates.Push(currentState);
                    // Example: with maxStackSize 10, the eleventh push makes Count 11, and
                    // ClearStack(10) keeps the ten newest entries and drops the oldest.
                    if (previousStates.Count > maxStackSize)
                    {
                        int numberToLeave = maxStackSize;
                        ClearStack(numberToLeave);
                    }
                }
                else
                {
                    previousState = currentState;
                }
                currentState = newState;
            }
        }

        public void TransitionRandom()
        {
            Random random = new Random();
            if(currentState.StateTransitions.Count > 0)
            {
                if(useStack)
                {
                    // Trimmed to maxStackSize, as in StackPushTransition.
                    previousStates.Push(currentState);
                    if (previousStates.Count > maxStackSize)
                        ClearStack(maxStackSize);
                }
                else
                {
                    previousState = currentState;
                }
                // Next(n) returns 0 to n - 1, so any link can be chosen. A target listed twice is
                // twice as likely.
                int temp = random.Next(currentState.StateTransitions.Count);
                currentState = currentState.StateTransitions[temp];
            }
        }

        /// <summary>
        /// The node being left is recorded before the chosen name is resolved. The names array must
        /// not be empty, or states[temp] throws.
        /// </summary>
        public void TransitionRandom(string[] states)
        {
            Random random = new Random();
            if (currentState.StateTransitions.Count > 0)
            {
                if (useStack)
                {
                    previousStates.Push(currentState);
                    if (previousStates.Count > maxStackSize)
                        ClearStack(maxStackSize);
                }
                else
                {
                    previousState = currentState;
                }
                // Picks one of the given names and looks it up among the current state's links.
                // If the name is not a link, currentState becomes null.
                int temp = random.Next(states.Length);
                currentState = FindFunction(states[temp]);
            }
        }

        /// <summary>
        /// Searches only the current node's links, not all registered nodes, and returns the first
        /// match by name.
        /// </summary>
        private FSMNode FindFunction(string name)
        {
            for (int i = 0; i < currentState.StateTransitions.Count; i++)
            {
                if (currentState.StateTransitions[i].StateName == name)
                {
                    return currentState.StateTransitions[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Lowering the size does not trim the stack at once. The next push trims it to the new
        /// size, and a size of 0 empties the stack on every push.
        /// </summary>
        public int MaxStackSize
        {
            get { return maxStackSize; }
            set { maxStackSize = value; }
        }

        public bool UseStack
        {
            get { return useStack; }
            set
            {
                // Turning stack mode off discards the stack. Turning it on leaves previousState as
                // it was, and stack mode does not read it.
                useStack = value;
                if(!useStack)
                {
                    previousStates.Clear();
                }
            }
        }

        /// <summary>
        /// Keeps the numberToLeave newest entries in their order: popping them into temp reverses
        /// them, the rest is cleared, and popping temp back reverses them again. numberToLeave must
        /// not exceed Count, or Pop throws.
        /// </summary>
        public void ClearStack(int numberToLeave)
        {
            //Save the number of States wanted
            Stack<FSMNode> temp = new Stack<FSMNode>();
            for (int i = 0; i < numberToLeave; i++)
            {
                temp.Push(previousStates.Pop());
            }
            //clear
            previousStates.Clear();
            //set back the correct number
            for (int i = 0; i<numberToLeave; i++)
            {
                previousStates.Push(temp.Pop());
            }
            //And now there is the expected state on top of the stack
        }

        #region privates
        /// <summary>
        /// Registration order matters, because index 0 is the start node for both BuildFSMStructure
        /// and the first AddState.
        /// </summary>
        List<FSMNode> States = new List<FSMNode>();
        FSMNode currentState;
        /// <summary>
        /// previousState is used only while useStack is false, and previousStates only while it is
        /// true. useStack starts false.
        /// </summary>
        FSMNode previousState;
        Stack<FSMNode> previousStates = new Stack<FSMNode>();
        int maxStackSize = 10;
        bool useStack;
        #endregion
        #region properties

        /// <summary>
        /// Current State
        /// </summary>
        public FSMNode CurrentState { get { return currentState; } }

        #endregion
    }
}
