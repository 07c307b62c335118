/*
 * Walks a node tree from a root through its left and right links, moving each node's object
 * relative to its parent and handing the resulting offset on to its children.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace Tree.List {
    public class Node {
        internal Base obj;
        internal Node back, lLink, rLink;

        public Node() {
            back = lLink = rLink = null;
        }


        /// <summary>
        /// growth comes back unchanged, and a root, having no back link, neither moves nor changes
        /// increase before passing it down.
        /// </summary>
        public float UpdateLocation(float growth, Vector2 increase) {
            if (back != null) {
                increase = obj.UpdateLocation(growth, increase,
                    back.obj.getLocation());
                obj.setDistance(Vector2.Distance(obj.getLocation(),
                    back.obj.getLocation()));
            }
            if (lLink != null)
                lLink.UpdateLocation(growth, increase);
            if (rLink != null)
                rLink.UpdateLocation(growth, increase);
            return growth;
        }
    }
}
