using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Tree.List;

namespace Lines
{
    /// <summary>
    /// Draws the tree's branches: each node is a solid line from its parent's location to its own,
    /// in the tree's own units, as wide as the node's radius times the line radius.
    /// </summary>
    class LineManager
    {
        GraphicsDevice device;
        BasicEffect effect;
        Color color = Color.White;
        List<VertexPositionColor> vertices = new List<VertexPositionColor>();

        /// <summary>
        /// Called again at every new game; the effect is made only once.
        /// </summary>
        public void Init(GraphicsDevice device, ContentManager content)
        {
            this.device = device;
            if (effect == null)
            {
                effect = new BasicEffect(device);
                effect.VertexColorEnabled = true;
            }
        }

        public void SetGlobalColor(Vector4 color)
        {
            this.color = new Color(color);
        }

        /// <summary>
        /// Draws the branches from node down through lLink and rLink into the current viewport.
        /// time and technique select nothing here.
        /// </summary>
        public void Draw(Node node, float lineRadius, Matrix view, Matrix projection, float time, string technique)
        {
            vertices.Clear();
            AddBranches(node, lineRadius);
            if (vertices.Count == 0)
                return;

            // A line's winding depends on its direction, so nothing is culled.
            device.BlendState = BlendState.NonPremultiplied;
            device.DepthStencilState = DepthStencilState.None;
            device.RasterizerState = RasterizerState.CullNone;

            effect.World = Matrix.Identity;
            effect.View = view;
            effect.Projection = projection;
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                device.DrawUserPrimitives(PrimitiveType.TriangleList, vertices.ToArray(), 0, vertices.Count / 3);
            }
        }

        void AddBranches(Node node, float lineRadius)
        {
            if (node == null)
                return;

            if (node.back != null)
            {
                Vector2 from = node.back.obj.getLocation();
                Vector2 to = node.obj.getLocation();
                Vector2 side = new Vector2(from.Y - to.Y, to.X - from.X);
                if (side != Vector2.Zero)
                {
                    side.Normalize();
                    side *= node.obj.getRadius() * lineRadius / 2;

                    VertexPositionColor a = new VertexPositionColor(new Vector3(from + side, 0), color);
                    VertexPositionColor b = new VertexPositionColor(new Vector3(from - side, 0), color);
                    VertexPositionColor c = new VertexPositionColor(new Vector3(to + side, 0), color);
                    VertexPositionColor d = new VertexPositionColor(new Vector3(to - side, 0), color);
                    vertices.Add(a); vertices.Add(b); vertices.Add(c);
                    vertices.Add(c); vertices.Add(b); vertices.Add(d);
                }
            }

            AddBranches(node.lLink, lineRadius);
            AddBranches(node.rLink, lineRadius);
        }
    }
}
