/*
 * Turns a non-leaf node of type 3000 into an XdsRow by converting each child to an XdsColumn
 * through the shared registry.
 */
using System;

using Tobii.EyeTracking.IO.Xds.Types;

namespace Tobii.EyeTracking.IO.Xds.Converters
{
    class XdsRowConverter : XdsTypeConverter
    {
        private enum XdsTypes
        {
            XdsRowTypeId=3000
        }

        public XdsRowConverter() : base((int) XdsTypes.XdsRowTypeId)
        {
        }
        #region XdsTypeConverter Members

        public override object ConvertFromNode(DataTreeNode node)
        {
            ValidateNode(node);

            var row = new XdsRow();
            XdsTypeConverterRegistry registry = XdsTypeConverterRegistry.Instance;

            // Each child goes through ConvertNodeTo, so a child whose type id has no registered
            // converter makes the registry's dictionary lookup throw KeyNotFoundException.
            foreach (DataTreeNode columnNode in node)
            {
                XdsColumn xdsColumn = registry.ConvertNodeTo<XdsColumn>(columnNode);
                // Columns are keyed by id, so a later column with the same id replaces an earlier
                // one, and the row enumerates in ascending id order.
                row.Add(xdsColumn);
            }

            return row;
        }

        #endregion

        private void ValidateNode(DataTreeNode node)
        {
            if (node.IsLeaf)
            {
                throw new ArgumentException("Cannot create XdsRow from a leaf node");
            }

            // There is no child-count check here, so a row node with no children yields an empty
            // row.
            if (node.NodeType != TypeId)
            {
                throw new ArgumentException(string.Format("Expected node type id {0} but got {1}", TypeId, node.NodeType));
            }

        }

    }
}
