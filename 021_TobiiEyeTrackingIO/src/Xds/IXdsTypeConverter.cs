/*
 * Declares a converter that turns composite data tree nodes of one type id into objects.
 */
namespace Tobii.EyeTracking.IO.Xds
{
    interface IXdsTypeConverter
    {
        int TypeId { get; }

        object ConvertFromNode(DataTreeNode node);
    }
}
