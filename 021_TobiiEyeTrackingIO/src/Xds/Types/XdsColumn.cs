/*
 * Holds one column of a row: its id, the data tree node it came from and the converted value.
 */
namespace Tobii.EyeTracking.IO.Xds.Types
{
    class XdsColumn
    {
        public XdsColumn(uint columnId, DataTreeNode node, object columnData)
        {
            // Only the node is required; ColumnData may be null when no converter handled the
            // value.
            ThrowIf.ArgumentIsNull(node, "node");
            ColumnId = columnId;
            ColumnData = columnData;
            DataTreeNode = node;
        }

        public uint ColumnId { get; private set; }

        public object ColumnData { get; private set; }

        public DataTreeNode DataTreeNode { get; private set; }

    }

}
