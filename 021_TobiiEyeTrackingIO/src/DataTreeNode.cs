/*
 * Node of a tree whose children live in a lazily created list. A node with no node type counts as
 * a leaf and a node with a type as an inner node, regardless of how many children it has.
 * Traversal walks depth-first in pre-order and passes each node's depth to the visitor. ToString
 * describes the node from its data, or from its type when there is no data.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Tobii.EyeTracking.IO
{
	public class DataTreeNode : IEnumerable<DataTreeNode>, IEnumerable
	{
		private readonly object _nodeData;

		private List<DataTreeNode> _childNodes;

		private short? _nodeType;

		public object NodeData
		{
			get
			{
				return _nodeData;
			}
		}

		public int ChildCount
		{
			get
			{
				if (_childNodes != null)
				{
					return _childNodes.Count;
				}
				return 0;
			}
		}

		/// <summary>
		/// True exactly when no node type was given; adding children later does not change it.
		/// </summary>
		public bool IsLeaf
		{
			get
			{
				short? nodeType = _nodeType;
				int? item;
				if (!nodeType.HasValue)
				{
					item = null;
				}
				else
				{
					int valueOrDefault = nodeType.GetValueOrDefault();
					item = valueOrDefault;
				}
				int? num = item;
				return !num.HasValue;
			}
		}

		public short NodeType
		{
			get
			{
				short? nodeType = _nodeType;
				int? item;
				if (!nodeType.HasValue)
				{
					item = null;
				}
				else
				{
					int valueOrDefault = nodeType.GetValueOrDefault();
					item = valueOrDefault;
				}
				int? num = item;
				if (!num.HasValue)
				{
					throw new InvalidOperationException("Cannot ask for nodetype on a leaf");
				}
				return _nodeType.Value;
			}
		}

		/// <summary>
		/// With no child list yet, this throws ArgumentOutOfRangeException for any index, matching
		/// what the list itself throws for an out-of-range index.
		/// </summary>
		public DataTreeNode this[int index]
		{
			get
			{
				if (_childNodes == null)
				{
					throw new ArgumentOutOfRangeException("index");
				}
				return _childNodes[index];
			}
		}

		private string NodeDataDescription
		{
			get
			{
				if (_nodeData == null)
				{
					return $"Id: {_nodeType.Value}";
				}
				return $"Type: {_nodeData.GetType()} Value: {_nodeData}";
			}
		}

		public DataTreeNode(short? nodeType, object nodeData)
		{
			_nodeType = nodeType;
			_nodeData = nodeData;
		}

		public void AddChild(DataTreeNode child)
		{
			if (child == null)
			{
				throw new ArgumentNullException("child");
			}
			CreateListIfNecessary();
			_childNodes.Add(child);
		}

		/// <summary>
		/// The visitor sees this node before its children; for a root called at level 0, its
		/// children get level 1 and their children level 2.
		/// </summary>
		public void Traverse(TreeVisitor visitor, int level)
		{
			visitor(this, level);
			if (_childNodes != null)
			{
				foreach (DataTreeNode childNode in _childNodes)
				{
					childNode.Traverse(visitor, level + 1);
				}
			}
		}

		public override string ToString()
		{
			if (IsLeaf)
			{
				return $"Leaf [{NodeDataDescription}]";
			}
			return $"Node [{NodeDataDescription}]";
		}

		private void CreateListIfNecessary()
		{
			if (_childNodes == null)
			{
				_childNodes = new List<DataTreeNode>();
			}
		}

		/// <summary>
		/// Creates the empty list if needed, so enumeration always has a list to return.
		/// </summary>
		public IEnumerator<DataTreeNode> GetEnumerator()
		{
			CreateListIfNecessary();
			return _childNodes.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
