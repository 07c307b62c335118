namespace StateSwitching.StateGraphs
{
    /// <summary>
    /// A state machine graph node type that represents 
    /// the router of the whole state machine
    /// </summary>
    class DelegateNode : FSMNode
    {
        /// <summary>
        /// This is the function that can be altered to 
        /// determine and activate the next state
        /// </summary>
        public State State;

        /// <summary>
        /// Same as in Normal Node.
        /// Will create a parent-child relation btw. node this one
        /// </summary>
        /// <param name="State">The function to make the link</param>
        public DelegateNode(State State)
        {
            // Whatever is stored here runs on every Invoke; a null delegate throws there.
            this.State = State;
        }

        /// <summary>
        /// The activation of the dependent function can 
        /// look for values several state machines up
        /// </summary>
        public override void Invoke()
        {
            // Routing is left entirely to the delegate, which chooses and starts the next state.
            State();
        }

    }
}
