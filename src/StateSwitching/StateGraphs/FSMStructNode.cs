/// <summary annotation="#12_20">
/// General node for constructing state machines
/// </summary>


namespace StateSwitching.StateGraphs
{
   /// <summary annotation="#12_7">
   /// A FSMNode that contains live class that contain getters and setters
   /// </summary>
   class FSMStructNode<type>: FSMNode
   {
      /// <summary annotation="#12_20">
      /// The node's class of the proper generic type
      /// </summary>
      public FSMStructure<type> structure;

      /// <summary annotation="#12_20">
      /// Constructor for the node with a generic class passed down
      /// </summary>
      /// <param name="structure">
      /// The generic structure that is to be contained within this node
      /// </param>
      public FSMStructNode(FSMStructure<type> structure)
      {
          this.structure = structure;
      }

      /// <summary annotation="#12_21">
      /// Calls the generic class's update function
      /// </summary>
      public override void Invoke()
      {
          // Throws if the node was built with a null structure.
          structure.Update();
      }
   }
}
