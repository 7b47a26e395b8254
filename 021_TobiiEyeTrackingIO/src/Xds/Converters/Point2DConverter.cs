/*
 * Turns a non-leaf data tree node of type 8000 with exactly two children into a Point2D, reading
 * the first child as x and the second as y.
 */
using System;

namespace Tobii.EyeTracking.IO.Xds.Converters
{
    internal class Point2DConverter : XdsTypeConverter
    {
        enum Point2Id
        {
            TypeId = 8000
        }

        public Point2DConverter() : base((int) Point2Id.TypeId)
        {
        }
        #region XdsTypeConverter Members

        public override object ConvertFromNode(DataTreeNode node)
        {
            ValidateNode(node);

            // These casts unbox, so each child's NodeData must already be a boxed double; a float,
            // int or other boxed type throws InvalidCastException.
            double x = (double) node[0].NodeData;
            double y = (double) node[1].NodeData;

            return new Point2D(x, y);
        }

        #endregion

        private void ValidateNode(DataTreeNode node)
        {
            if (node.IsLeaf)
            {
                throw new ArgumentException("Cannot create XdsColumn from a leaf node");
            }

            if (node.NodeType != TypeId)
            {
                throw new ArgumentException(string.Format("Expected node type id {0} but got {1}", TypeId, node.NodeType));
            }
            // A node with more than two children is refused outright rather than having its extra
            // children ignored.
            if (node.ChildCount != 2)
            {
                throw new ArgumentException("A Point2D node must have two children");
            }
        }
    }

}
