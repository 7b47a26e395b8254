/*
 * Keeps one process-wide map from node type id to converter and uses it to turn data tree nodes
 * into objects, passing leaf data through unchanged.
 */
using System.Collections.Generic;

namespace Tobii.EyeTracking.IO.Xds
{
    class XdsTypeConverterRegistry
    {
        private static readonly XdsTypeConverterRegistry _instance = new XdsTypeConverterRegistry();

        private readonly Dictionary<int, IXdsTypeConverter> _registry;
        private XdsTypeConverterRegistry()
        {
            _registry = new Dictionary<int, IXdsTypeConverter>();
        }

        public static XdsTypeConverterRegistry Instance
        {
            get { return _instance; }
        }

        public void Register(IXdsTypeConverter converter)
        {
            // Registering a second converter with the same type id replaces the first rather than
            // throwing.
            _registry[converter.TypeId] = converter;
        }

        public bool Unregister(IXdsTypeConverter converter)
        {
            // Removal goes by type id, so it drops whichever converter holds that id, even a
            // different instance from the one passed.
            return _registry.Remove(converter.TypeId);
        }

        public void Clear()
        {
            _registry.Clear();
        }

        public bool HasConverterForNode(DataTreeNode node)
        {
            if(node.IsLeaf)
            {
                // Leaves always count as convertible because ConvertNodeTo returns their data
                // directly.
                return true;
            }
            return _registry.ContainsKey((int) node.NodeType);
        }

        public T ConvertNodeTo<T>(DataTreeNode node)
        {
            ThrowIf.ArgumentIsNull(node, "node");

            if(node.IsLeaf)
            {
                // A leaf's data is cast straight to T, so T must be the stored type or object.
                return (T)node.NodeData;                
            }

            // An unregistered type id throws KeyNotFoundException here, which is why
            // XdsColumnConverter calls HasConverterForNode first.
            IXdsTypeConverter converter = _registry[(int) node.NodeType];
            return (T) converter.ConvertFromNode(node);
        }
    }
}
