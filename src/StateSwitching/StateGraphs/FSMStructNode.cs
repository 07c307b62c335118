/// <summary>
/// General node for constructing state machines
/// </summary>


namespace StateSwitching.StateGraphs
{
   /// <summary>
   /// A FSMNode that contains live class that contain getters and setters
   /// </summary>
   class FSMStructNode<type>: FSMNode
   {
      /// <summary>
      /// The node's class of the proper generic type
      /// </summary>
      public FSMStructure<type> structure;

      /// <summary>
      /// Constructor for the node with a generic class passed down
      /// </summary>
      /// <param name="structure">
      /// The generic structure that is to be contained within this node
      /// </param>
      public FSMStructNode(FSMStructure<type> structure)
      {
          this.structure = structure;
      }

      /// <summary>
      /// Calls the generic class's update function
      /// </summary>
      public override void Invoke()
      {
          // Throws if the node was built with a null structure.
          structure.Update();
      }
   }
}
