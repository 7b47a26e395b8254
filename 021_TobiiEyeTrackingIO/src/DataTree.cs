/*
 * Wraps an optional root DataTreeNode. Traversal visits the root and all its descendants, while
 * enumeration yields only the root's children. An empty tree does neither.
 */
using System.Collections;
using System.Collections.Generic;

namespace Tobii.EyeTracking.IO
{
	public class DataTree : IEnumerable<DataTreeNode>, IEnumerable
	{
		private readonly DataTreeNode _rootNode;

		public DataTreeNode RootNode
		{
			get
			{
				return _rootNode;
			}
		}

		public DataTree()
		{
		}

		public DataTree(DataTreeNode rootNode)
		{
			_rootNode = rootNode;
		}

		/// <summary>
		/// Adapts the interface visitor to the delegate form, so both overloads share one traversal
		/// that starts at level 0.
		/// </summary>
		public void Traverse(ITreeVisitor visitor)
		{
			Traverse((DataTreeNode node, int level) => visitor.Visit(node, level));
		}

		public void Traverse(TreeVisitor visitorFunc)
		{
			if (_rootNode != null)
			{
				_rootNode.Traverse(visitorFunc, 0);
			}
		}

		public IEnumerator<DataTreeNode> GetEnumerator()
		{
			// Enumerates only the root's direct children, or nothing if there is no root.
			if (_rootNode == null)
			{
				return ((IEnumerable<DataTreeNode>)new DataTreeNode[0]).GetEnumerator();
			}
			return _rootNode.GetEnumerator();
		}

		/// <summary>
		/// The non-generic form mirrors the generic one, returning an empty enumerator when there
		/// is no root.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator()
		{
			if (_rootNode == null)
			{
				return new DataTreeNode[0].GetEnumerator();
			}
			return ((IEnumerable<DataTreeNode>)_rootNode).GetEnumerator();
		}
	}
}
