/*
 * Grows and draws a randomly branching tree stored as linked nodes, where lLink and rLink are
 * children and back is the parent. The constructor seeds a trunk with two branches and one leaf.
 * Each Update turns elapsed time into a growth budget held in newGrowth. Insert spends that budget
 * by filling empty child slots with nodes chosen by GrowthType, and EvilTraversal may then splice
 * a new branch above an existing node. Every new LeafNode is appended to the caller's leafList,
 * whose size both sets the growth rate and caps growth at 400.
 */
using System;
using System.Collections.Generic;

namespace Tree.List
{
    class BinaryTree
    {
        private Random rand;
        public Node root;
        /// <summary>
        /// Number of nodes created, starting at 4; GrowthType uses it as the range of its leaf
        /// roll, and splices made by EvilInsertL/R do not raise it.
        /// </summary>
        private int count;
        /// <summary>
        /// Growth budget: each node GrowthType creates takes one unit, a splice zeroes it, Update
        /// adds units and caps it at 5, and Insert zeroes it once leafList reaches 400.
        /// </summary>
        private int newGrowth;
        /// <summary>
        /// Holds the three seeded nodes below root (not root), grown nodes whose obj ID is not 2,
        /// and spliced nodes; its Count divides the leftover time Update passes to
        /// root.UpdateLocation.
        /// </summary>
        private List<Node> nodeList;
        private List<Tree.LeafNode> leafList;
        private readonly float growthChance = 0.25f;
        public static float TREESCALE = 0.00036f;
        public static float DrawScale = 50;
        private Lines.LineManager lineManager;
        /// <summary>
        /// A single GameTime shared by every LeafNode created here.
        /// </summary>
        private Microsoft.Xna.Framework.GameTime gameTime;

        /// <summary>
        /// Root is kept out of nodeList and has no back link. The Insert call at the end spends the
        /// initial budget of three nodes.
        /// </summary>
        public BinaryTree(List<Tree.LeafNode> leafList, Lines.LineManager lineManager)
        {
            this.lineManager = lineManager;
            // Components are 0–255 values divided by 255 into the 0–1 range a Vector4 colour uses,
            // with alpha 1.
            this.lineManager.SetGlobalColor(new Microsoft.Xna.Framework.Vector4(78.0f / 255, 50.0f / 255, 27.0f / 255, 1.0f));
            this.gameTime = new Microsoft.Xna.Framework.GameTime();
            nodeList = new List<Node>(500);
            this.leafList = leafList;
            root = new Node();
            root.lLink = new Node();
            root.lLink.lLink = new Node();
            root.lLink.rLink = new Node();
            root.lLink.lLink.lLink = new Node();
            root.obj = new Tree.BranchNode();
            root.lLink.obj = new Tree.BranchNode();
            root.lLink.lLink.obj = new Tree.BranchNode();
            root.lLink.rLink.obj = new Tree.BranchNode();
            nodeList.Add(root.lLink);
            nodeList.Add(root.lLink.rLink);
            nodeList.Add(root.lLink.lLink);
            root.lLink.back = root;
            root.lLink.lLink.back = root.lLink;
            root.lLink.lLink.lLink.obj = new Tree.LeafNode(gameTime);
            leafList.Add((Tree.LeafNode)root.lLink.lLink.lLink.obj);
            root.lLink.lLink.lLink.back = root.lLink.lLink;
            root.lLink.rLink.back = root.lLink;
            rand = new Random();
            count = 4;
            root.obj.setLocation(0f,0f);
            root.lLink.obj.setNodeCount(1);
            root.lLink.obj.setLocation(0f, 0.015f);
            root.lLink.lLink.obj.setLocation(0f, 0.015f);
            root.lLink.rLink.obj.setLocation(0f, 0.015f);
            root.lLink.lLink.lLink.obj.setLocation(0f, 0.015f);
            root.lLink.obj.setRotation(90f);
            // Side branches start at a random angle of 10 to 169, since Random.Next excludes its
            // upper bound.
            root.lLink.lLink.obj.setRotation(rand.Next(10, 170));
            root.lLink.rLink.obj.setRotation(rand.Next(10, 170));
            root.lLink.lLink.lLink.obj.setRotation(0f);
            newGrowth = 3;
            Insert(root.lLink);
        }

        public void Draw(float time, Microsoft.Xna.Framework.Matrix viewMatrix, Microsoft.Xna.Framework.Matrix projMatrix)
        {
            // Only the subtree under root.lLink is passed, so root itself is never drawn.
            lineManager.Draw(root.lLink, 1.3f, viewMatrix, projMatrix, time, "Standard");
        }

        /// <summary>
        /// Turns elapsed amount e into growth units, grows the tree, and hands what is left to
        /// root.UpdateLocation; the return value is always 0.
        /// </summary>
        public float Update(float e)
        {
            // the denominator (depends on size):
            // smaller:  faster growth with less total resources
            // larger:  slower growth with greater total resources
            float a = (float)(Math.Log(leafList.Count+1) / Math.Sqrt(leafList.Count)) / 12;

            // One unit costs a = ln(n+1)/sqrt(n)/12 for n leaves and consumes a from e while e/n
            // still reaches a. With one leaf, a ≈ 0.0578, so e = 0.2 yields three units and leaves
            // about 0.0267. With no leaves a is 0/0, NaN, so no units are added.
            while(e / leafList.Count >= a )
            {
                newGrowth++; // new nodes added to tree
                e = e - a;
            }
            // Units beyond 5 are dropped, and the time they consumed is not returned to e.
            if (newGrowth > 4)
                newGrowth = 5;
            root.obj.setRadius(root.lLink.obj.getRadius());
            Insert(root.lLink);
            // This branch runs only when Insert leaves budget unspent, which happens when no empty
            // child slot is found on the non-ID-2 nodes reachable from the trunk.
            if (newGrowth > 0){
                EvilTraversal(root);}
            // Leftover e is shared out per entry in nodeList and scaled by TREESCALE.
            if (e > 0) // any additional time is added to root
                root.UpdateLocation(e / nodeList.Count * TREESCALE, Microsoft.Xna.Framework.Vector2.Zero);
            return 0;
        }

        /// <summary>
        /// Fills at most one empty child slot of tempNode, picking the side to try first at random.
        /// It then recurses into children whose obj ID is not 2, in random order, while budget
        /// remains. Each new node costs one unit inside GrowthType, so recursion ends once the
        /// budget hits zero. At 400 or more leaves it grows nothing and zeroes the budget, so
        /// Update skips EvilTraversal.
        /// </summary>
        private void Insert(Node tempNode)
        {
            if (leafList.Count < 400)
            {
            int growth = rand.Next(0, 2);
            switch (growth)
            {
                case 0: 
                    {
                        if ((tempNode.rLink == null) && (newGrowth > 0))
                        {
                            Node T = new Node();
                            tempNode.rLink = T;
                            T.back = tempNode;
                            T.lLink = null;
                            T.rLink = null;
                            // Both location arguments are the parent's location, so a new node
                            // starts where its parent sits.
                            T.obj = GrowthType(T.back.obj.getRotation(), tempNode.obj.getLocation(),tempNode.obj.getLocation());
                            // Nodes whose obj reports ID 2 stay out of nodeList and are never
                            // recursed into below.
                            if(T.obj.getID() != 2) nodeList.Add(T);
                        }
                        else if ((tempNode.lLink == null) && (newGrowth > 0))
                        {
                            Node T = new Node();
                            tempNode.lLink = T;
                            T.back = tempNode;
                            T.lLink = null;
                            T.rLink = null;
                            T.obj = GrowthType(T.back.obj.getRotation(), tempNode.obj.getLocation(), tempNode.obj.getLocation());
                            if (T.obj.getID() != 2) nodeList.Add(T);
                        }
                            break;
                    }
                case 1: 
                    {
                        if ((tempNode.lLink == null) && (newGrowth > 0))
                        {
                            Node T = new Node();
                            tempNode.lLink = T;
                            T.back = tempNode;
                            T.lLink = null;
                            T.rLink = null;
                            T.obj = GrowthType(T.back.obj.getRotation(), tempNode.obj.getLocation(), tempNode.obj.getLocation());
                            if (T.obj.getID() != 2) nodeList.Add(T);
                        }
                        else if ((tempNode.rLink == null) && (newGrowth > 0))
                        {
                            Node T = new Node();
                            tempNode.rLink = T;
                            T.back = tempNode;
                            T.lLink = null;
                            T.rLink = null;
                            T.obj = GrowthType(T.back.obj.getRotation(), tempNode.obj.getLocation(), tempNode.obj.getLocation());
                            if (T.obj.getID() != 2) nodeList.Add(T);
                        }
                        break;
                    }
            }
            //Recursive Calls here
            //Going Down 1 branch on the left, Down 1 branch on the right
            switch(rand.Next(0,2)){

                case 0: 
                    {
                        if ((newGrowth > 0) && (tempNode.lLink != null) && (tempNode.lLink.obj.getID() != 2))
                        {
                            Insert(tempNode.lLink);
                        }
                        if ((newGrowth > 0) && (tempNode.rLink != null) && (tempNode.rLink.obj.getID() != 2))
                        {
                            Insert(tempNode.rLink);
                        }
                        break;
                    }
                case 1: 
                    {
                        if ((newGrowth > 0) && (tempNode.rLink != null) && (tempNode.rLink.obj.getID() != 2))
                        {
                            Insert(tempNode.rLink);
                        }
                        if ((newGrowth > 0) && (tempNode.lLink != null) && (tempNode.lLink.obj.getID() != 2))
                        {
                            Insert(tempNode.lLink);
                        }
                        break;
                    }
            }
            }
            else
                newGrowth = 0;
        }


        /// <summary>
        /// Determines whether a new leaf or a new branch is grown
        /// </summary>
        Base GrowthType(float rotationFactor, Microsoft.Xna.Framework.Vector2 childLoc, Microsoft.Xna.Framework.Vector2 parentLoc)
        {
            rotationFactor = Microsoft.Xna.Framework.MathHelper.ToDegrees(rotationFactor);
            // Next(count) gives 0..count-1, and a leaf is chosen when that value is below count/4,
            // which is ceil(count/4) of the count values. With count 4 only 0 qualifies (1 in 4);
            // with count 5 both 0 and 1 qualify (2 in 5). The chance therefore never drops below
            // 25%.
            if (rand.Next(count) < growthChance * count)
            {
                Tree.LeafNode temp = new Tree.LeafNode(gameTime);
                temp.setLocation( childLoc.X, childLoc.Y);
                // Leaf rotation falls in -20..19.
                temp.setRotation(rand.Next(40)-20);
                // Both paths spend one unit and raise count; only the leaf path adds to leafList.
                newGrowth--;
                count++;
                leafList.Add(temp);
                return temp;
            }
            else
            {
                double mod = rand.NextDouble();
                Tree.BranchNode temp = new Tree.BranchNode();
                temp.setLocation(childLoc.X, childLoc.Y);
                temp.setRotation(rand.Next(10,170));
                newGrowth--;
                count++;
                return temp;
            }
        }

        /// <summary>
        /// Searches depth-first, left subtree before right, for a child whose obj is the same
        /// reference as item. It then clears that obj and unlinks the child, which drops its whole
        /// subtree. The starting node itself is never matched, and nodeList and leafList are not
        /// updated here.
        /// </summary>
        public void DeleteNode(Node link, Base item)
        {
            if (link.lLink != null)
                {
                    if (link.lLink.obj == item)
                    {
                        link.lLink.obj = null;
                        link.lLink = null;
                        return;
                    }
                    DeleteNode(link.lLink, item);
                }
            if (link.rLink != null)
                {
                    if (link.rLink.obj == item)
                    {
                        link.rLink.obj = null;
                        link.rLink = null;
                        return;
                    }
                    DeleteNode(link.rLink, item);
                }
        }


        /// <summary>
        /// Takes one random step. One time in three it moves to a random child and stops if that
        /// child is null. Otherwise it tries to splice above a non-ID-2 child, preferring left in
        /// case 1 and right in case 2. The walk ends after the first splice attempt.
        /// </summary>
        private void EvilTraversal(Node tempNode)
        {
            int mod = rand.Next(0, 3);
            switch (mod)
            {
                case 0:
                    {
                        switch (rand.Next(0, 2))
                        {
                            case 0:
                                {
                                    if (tempNode.lLink != null)
                                    {
                                        EvilTraversal(tempNode.lLink);
                                    }
                                    break;
                                }
                            case 1:
                                {
                                    if (tempNode.rLink != null)
                                    {
                                        EvilTraversal(tempNode.rLink);
                                    }
                                    break;
                                }
                        }
                        break;
                    }
                case 1:
                    {
                        if ((tempNode.lLink != null) && (tempNode.lLink.obj.getID() != 2)&&(newGrowth>0))
                        {
                            EvilInsertL(tempNode.lLink);
                        }
                        else if ((tempNode.rLink != null) && (tempNode.rLink.obj.getID() != 2) && (newGrowth > 0))
                        {
                            EvilInsertR(tempNode.rLink);
                        }
                        break;
                    }
                case 2:
                    {
                        if ((tempNode.rLink != null) && (tempNode.rLink.obj.getID() != 2) && (newGrowth > 0))
                        {
                            EvilInsertR(tempNode.rLink);
                        }
                        else if ((tempNode.lLink != null) && ( tempNode.lLink.obj.getID() != 2) && (newGrowth > 0))
                        {
                            EvilInsertL(tempNode.lLink);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Splices a new BranchNode between tempNode and its parent, but only while tempNode is
        /// still the parent's left child (matched by obj reference); otherwise nothing changes and
        /// the budget is kept.
        /// </summary>
        private void EvilInsertL(Node tempNode)
        {
            if ((newGrowth > 0) && (tempNode.back != null))
            {
                Node temp = new Node();
                temp.lLink = tempNode;
                temp.back = tempNode.back;
                temp.obj = new Tree.BranchNode();
                float mod = (float)rand.NextDouble(); 
                //parent volume is the mean of its 1 child to make a smoother graph!
                if (temp.back.lLink != null)
                {
                    if (temp.back.lLink.obj == tempNode.obj)
                    {
                        temp.back.lLink = temp;
                        temp.obj.setRadius((temp.lLink.obj.getRadius() + temp.back.obj.getRadius()) / 2);
                        // With mod in [0,1), child (cx, cy) and parent (px, py) give the location
                        // (2·cx − px·mod, py·mod). For example, child (0, 0.03), parent (0, 0.015)
                        // and mod 0.5 give (0, 0.0075).
                        float x = tempNode.obj.getLocation().X - (temp.back.obj.getLocation().X * mod);
                        float y = tempNode.obj.getLocation().Y - (temp.back.obj.getLocation().Y * mod);
                        temp.obj.setLocation(x + tempNode.obj.getLocation().X , tempNode.obj.getLocation().Y - y);
                        // The mean of parent and child getRotation is passed through
                        // MathHelper.ToDegrees before setRotation.
                        temp.obj.setRotation(Microsoft.Xna.Framework.MathHelper.ToDegrees((temp.back.obj.getRotation() + temp.lLink.obj.getRotation()) / 2));
                        nodeList.Add(temp);
                        temp.rLink = null;
                        // A splice uses up all remaining budget for this update.
                        newGrowth = 0;
                        // Relinking child to new node completes the splice; parent to new node and
                        // new node to child were set above.
                        tempNode.back = temp;
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of EvilInsertL for a right child: the new node holds tempNode in rLink and
        /// replaces it in the parent's rLink, with the same radius, location and rotation rules.
        /// </summary>
        private void EvilInsertR(Node tempNode)
        {
            if ((newGrowth > 0) && (tempNode.back != null))
            {
                Node temp = new Node();
                temp.rLink = tempNode;
                temp.back = tempNode.back;
                temp.obj = new Tree.BranchNode();
                float mod = (float)rand.NextDouble(); 
                //parent volume is the mean of its 1 child to make a smoother graph!
                if (temp.back.rLink != null)
                {
                    if (temp.back.rLink.obj == tempNode.obj)
                    {
                        temp.back.rLink = temp;
                        temp.obj.setRadius((temp.rLink.obj.getRadius() + temp.back.obj.getRadius()) / 2);
                        float x = tempNode.obj.getLocation().X - (temp.back.obj.getLocation().X * mod);
                        float y = tempNode.obj.getLocation().Y - (temp.back.obj.getLocation().Y * mod);
                        temp.obj.setLocation(x + tempNode.obj.getLocation().X, tempNode.obj.getLocation().Y - y);
                        temp.obj.setRotation(Microsoft.Xna.Framework.MathHelper.ToDegrees((temp.back.obj.getRotation() + temp.rLink.obj.getRotation()) / 2));
                        nodeList.Add(temp);
                        temp.lLink = null;
                        newGrowth = 0;
                        tempNode.back = temp;
                    }
                }
            }
        }
    }
}
