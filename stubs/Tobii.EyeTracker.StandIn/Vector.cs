// Stands in for the native tetio library: a vector of values of one type.
namespace Tobii.EyeTracker.StandIn
{
    internal sealed class Vector
    {
        public Vector(int elementType, object[] values)
        {
            ElementType = elementType;
            Values = values;
        }

        public int ElementType { get; private set; }

        public object[] Values { get; private set; }

        public object Get(int index)
        {
            if (index < 0 || index >= Values.Length)
            {
                throw new TetioException(TetioException.OutOfRange, "Vector index out of range");
            }
            return Values[index];
        }

        public void Set(int index, int type, object value)
        {
            if (type != ElementType)
            {
                throw new TetioException(TetioException.InvalidPayloadItemType, "Vector element type mismatch");
            }
            Get(index);
            Values[index] = value;
        }
    }
}
