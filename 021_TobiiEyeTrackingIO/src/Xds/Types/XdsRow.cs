using System.Collections.Generic;

namespace Tobii.EyeTracking.IO.Xds.Types
{
    class XdsRow : IEnumerable<XdsColumn>
    {
        /// <summary>
        /// Columns are keyed and sorted by id, so enumeration runs in ascending id order whatever
        /// order they were added.
        /// </summary>
        readonly SortedList<uint, XdsColumn> _columns;

        /// <summary>
        /// Initializes a new instance of the <see cref="XdsRow"/> class.
        /// </summary>
        public XdsRow()
        {
            _columns = new SortedList<uint, XdsColumn>();
        }


        /// <summary>
        /// Gets the <see cref="Tobii.EyeTracking.IO.Xds.Types.XdsColumn" /> with the specified column id.
        /// </summary>
        public XdsColumn this[uint columnId]
        {
            // An id that is not present throws KeyNotFoundException; TryGetColumnValue avoids
            // that.
            get { return _columns[columnId]; }
        }

        /// <summary>
        /// Gets the amount of columns.
        /// </summary>
        public int Count
        {
            get { return _columns.Count; }
        }

        /// <summary>
        /// Adds a column to the row.
        /// </summary>
        public void Add(XdsColumn column)
        {
            // A second column with the same id replaces the first instead of throwing.
            _columns[column.ColumnId] = column;
        }

        public IEnumerator<XdsColumn> GetEnumerator()
        {
            return _columns.Values.GetEnumerator();
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Tries to get a column value.
        /// </summary>
        /// <param name="columnId">The column id.</param>
        /// <param name="value">The column value.</param>
        /// <returns>True if the value existed</returns>
        public bool TryGetColumnValue(uint columnId, out XdsColumn value)
        {
            return _columns.TryGetValue(columnId, out value);
        }        

    }
}
