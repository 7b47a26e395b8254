/*
 * Turns a non-leaf node of type 3001 with two children into an XdsColumn. The first child holds
 * the column id and the second the column's value subtree, which is converted through the shared
 * registry when the registry can handle it.
 */
using System;

using Tobii.EyeTracking.IO.Xds.Types;

namespace Tobii.EyeTracking.IO.Xds.Converters
{
    class XdsColumnConverter : XdsTypeConverter
    {
        private enum XdsTypes
        {
            XdsColumnTypeId=3001,
        }

        public XdsColumnConverter() : base((int) XdsTypes.XdsColumnTypeId)
        {
        }
        #region XdsTypeConverter Members

        public override object ConvertFromNode(DataTreeNode node)
        {
            ValidateNode(node);

            // The id child must be a leaf holding a boxed uint; an int or any other type fails
            // this unboxing cast.
            uint columnId = (uint)node[0].NodeData;
            DataTreeNode columnNode = node[1];
            object columnData = null;

            XdsTypeConverterRegistry registry = XdsTypeConverterRegistry.Instance;
            // For a composite value whose type has no registered converter, columnData stays null,
            // but the raw node is still kept in the column so callers can read it themselves.
            if (registry.HasConverterForNode(columnNode))
            {
                columnData = registry.ConvertNodeTo<object>(columnNode);                
            }

            return new XdsColumn(columnId, columnNode, columnData);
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
            if(node.ChildCount != 2)
            {
                throw new ArgumentException("A XdsColumn node must have two children");
            }
        }
    }

}
