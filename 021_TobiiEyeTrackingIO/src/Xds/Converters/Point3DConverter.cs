/*
 * Turns a non-leaf data tree node of type 8001 with exactly three children into a Point3D, reading
 * the children in order as x, y and z.
 */
using System;

namespace Tobii.EyeTracking.IO.Xds.Converters
{
    class Point3DConverter : XdsTypeConverter
    {
        enum Point3Id
        {
            TypeId = 8001
        }

        public Point3DConverter() : base((int) Point3Id.TypeId)
        {
        }
        #region XdsTypeConverter Members

        public override object ConvertFromNode(DataTreeNode node)
        {
            ValidateNode(node);

            // These casts unbox, so each child's NodeData must already be a boxed double; any
            // other boxed numeric type throws InvalidCastException.
            double x = (double)node[0].NodeData;
            double y = (double)node[1].NodeData;
            double z = (double)node[2].NodeData;

            return new Point3D(x, y, z);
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
            // A node with more than three children is refused outright rather than having its
            // extra children ignored.
            if (node.ChildCount != 3)
            {
                throw new ArgumentException("A Point3D node must have three children");
            }
        }
    }

}
