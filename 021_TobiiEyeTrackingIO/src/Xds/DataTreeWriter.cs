/*
 * Flattens a data tree onto a parameter stack in prefix order. Each composite node becomes a
 * prolog holding its child count and type, followed by its children. Each leaf becomes one typed
 * push chosen by the runtime type of its data. This is the prolog-then-children layout that
 * DataTreeReader walks.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Tobii.EyeTracking.IO.Glue;

namespace Tobii.EyeTracking.IO.Xds
{
    static class DataTreeWriter
    {
        public static void Write(ParamStackWrapper paramStack, DataTree tree)
        {
            ThrowIf.ArgumentIsNull(paramStack, "paramStack");
            ThrowIf.ArgumentIsNull(tree, "tree");

            WriteChild(paramStack, tree.RootNode);
        }

        private static void WriteChild(ParamStackWrapper paramStack, DataTreeNode node)
        {
            if (node.IsLeaf)
            {
                PushData(paramStack, node.NodeData);
            }
            else
            {
                // The child count goes out before the children so a reader knows how many
                // following subtrees belong to this node; a Point2D node, for example, writes a
                // prolog with count 2 and type 8000, then its two leaves.
                var nodePrologue = new NodeProlog((uint) node.ChildCount, (uint) node.NodeType);
                paramStack.PushNodeProlog(nodePrologue);

                foreach (DataTreeNode child in node)
                {
                    WriteChild(paramStack, child);
                }
            }
        }

        private static void PushData(ParamStackWrapper paramStack, object data)
        {
            // A null leaf value throws here, before any type test could call GetType on it.
            ThrowIf.ArgumentIsNull(data, "data");
            // Scalars are matched by exact type, so a boxed short, byte or decimal, for example,
            // matches none of these tests and reaches the exception at the end.
            if (data.GetType() == typeof (int))
            {
                paramStack.PushInt32((int) data);
            }
            else if (data.GetType() == typeof(uint))
            {
                paramStack.PushUInt32((uint)data);
            }
            else if (data.GetType() == typeof(long))
            {
                paramStack.PushInt64((long)data);
            }
            else if (data.GetType() == typeof(ulong))
            {
                paramStack.PushUInt64((ulong)data);
            }
            else if (data.GetType() == typeof(string))
            {
                paramStack.PushString((string)data);
            }
            else if (data.GetType() == typeof(float))
            {
                // A float is written in the 15x16 fixed-point form and a double in the 22x41 form,
                // not as plain floating-point values.
                paramStack.PushFixed15x16((float)data);
            }
            else if (data.GetType() == typeof(double))
            {
                paramStack.PushFixed22x41((double)data);
            }
            else if (data.GetType() == typeof(byte[]))
            {
                // The byte[] test is exact, so other arrays fall through to the list tests below;
                // an int[] implements IList<int> and is pushed as an Int32 vector.
                paramStack.PushBlob((byte[]) data);
            }
            else if (data is IList<int>)
            {
                // Lists are matched by interface, so List<int> and int[] are both accepted, while
                // a List<byte> or List<long> matches nothing and is rejected.
                paramStack.PushVectorInt32((IList<int>) data);
            }
            else if (data is IList<uint>)
            {
                paramStack.PushVectorUInt32((IList<uint>) data);
            }
            else if (data is IList<float>)
            {
                paramStack.PushVectorFloat((IList<float>) data);
            }
            else if (data is IList<double>)
            {
                paramStack.PushVectorFloat64((IList<double>) data);
            }
            else if (data is IList<string>)
            {
                paramStack.PushVectorString((IList<string>) data);
            }
            else
            {
                throw new ArgumentException(string.Format("Data is of an unknown type {0}",data.GetType()),"data");
            }
        }
    }
}
