/*
 * Rebuilds one data tree from a flat parameter stack, starting at a given index, and reports the
 * index just past the tree so the caller can keep reading.
 */
using Tobii.EyeTracking.IO.Glue;

namespace Tobii.EyeTracking.IO.Xds
{
	static class DataTreeReader
	{
		public static DataTree Read(ParamStackWrapper paramStack, int startIndex, out int nextIndex)
		{
			// A parentless placeholder receives the single top-level node read, which then becomes
			// the tree's root.
			var dummy = new DataTreeNode(null, null);
			ReadChild(paramStack, ref startIndex, dummy);
			nextIndex = startIndex;
			return new DataTree(dummy[0]);
		}

		private static void ReadChild(ParamStackWrapper paramStack, ref int currentIndex, DataTreeNode parent)
		{
		    // Each stack entry is either a node prolog or a leaf value. A prolog's Length says how
		    // many following subtrees are its children, read recursively in order. For example, a
		    // prolog with Length 2 at index 0 followed by two values yields a node with two leaves
		    // and nextIndex 3.
		    object data = paramStack[currentIndex++];
			var paramStackProlog = data as NodeProlog?;
			if (paramStackProlog != null)
			{
				var nodeProlog = paramStackProlog.Value;
				var node = new DataTreeNode((short) nodeProlog.Id,null);
				parent.AddChild(node);
				for (var childIx = 0; childIx < nodeProlog.Length; childIx++)
				{
					ReadChild(paramStack, ref currentIndex,node);	
				}
			}
			else
			{
				var node = new DataTreeNode(null,data);
				parent.AddChild(node);
			}
		}
	}
}
