using System.Collections.Generic;
using System.Linq;

namespace StateSwitching.StateGraphs
{
    /// <summary>
    /// A single node in a state machine graph, containing all the possible 
    /// transitions from this state, and what to pass along to those other 
    /// nodes
    /// </summary>
    class FSMNode
    {
        /// <summary>
        /// A list of all the nodes that have conditions that can cause
        /// this node to be transitioned to
        /// </summary>
        public List<FSMNode> StateTransitions = new List<FSMNode>();

        /// <summary>
        /// The name of the node.
        /// </summary>
        public string StateName;

        /// <summary>
        /// Passes down the tree to all linked nodes
        /// </summary>
        public virtual void Invoke()
        {
       
        }

        /// <summary>
        /// Tests whether two nodes are the same
        /// </summary>
        /// <param name="a">
        /// The first node to test
        /// </param>
        /// <param name="b">
        /// The second node to test
        /// </param>
        /// <returns>
        /// Whether the two nodes are the same
        /// </returns>
        public static bool operator == (FSMNode a, FSMNode b)
        {
            // Equals here is object.Equals, which is not routed through this operator, so the call
            // does not recurse; with no Equals override it compares references.
            if (Equals(a, b))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tests whether two nodes are different
        /// </summary>
        /// <param name="a">
        /// The first node to test
        /// </param>
        /// <param name="b">
        /// The second node to test
        /// </param>
        /// <returns>
        /// Whether the two nodes are different
        /// </returns>
        public static bool operator != (FSMNode a, FSMNode b)
        {
            // Keeps != the exact opposite of ==, as C# requires these operators to be declared in
            // pairs.
            if (Equals(a, b) == false)
            {
                return true;
            }
            return false;
        }
    }
}
