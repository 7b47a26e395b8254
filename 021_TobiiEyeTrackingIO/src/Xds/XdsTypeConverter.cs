/*
 * Base for converters that fix their type id at construction and leave node conversion to
 * subclasses.
 */
namespace Tobii.EyeTracking.IO.Xds
{
    abstract class XdsTypeConverter : IXdsTypeConverter
    {
        protected XdsTypeConverter(int typeId)
        {
            TypeId = typeId;
        }

        public int TypeId { get; private set; }

        public abstract object ConvertFromNode(DataTreeNode node);
    }
}
