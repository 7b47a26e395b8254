namespace Tobii.QuavaRia.Common.Filters
{
    /// <summary>
    /// A filter that consumes the coordinates of the provider it is connected to.
    /// </summary>
    public interface ICoordinateFilter
    {
        ICoordinateProvider CoordinateProvider { set; }
    }
}
