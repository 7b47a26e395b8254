/*
 * Lists the kinds of value a parameter stack can hold: integers, fixed-point and floating numbers,
 * strings, blobs, vectors and node prologs.
 */
namespace Tobii.EyeTracking.IO.Glue
{
        enum ParamTypes
        {
            TOBII_SDK_PARAM_TYPE_VOID = 0,
            TOBII_SDK_PARAM_TYPE_INT32,
            TOBII_SDK_PARAM_TYPE_UINT32,
            TOBII_SDK_PARAM_TYPE_FIXED_15x16,
            TOBII_SDK_PARAM_TYPE_FIXED_22x41,
            TOBII_SDK_PARAM_TYPE_FLOAT32,
            TOBII_SDK_PARAM_TYPE_FLOAT64,
            TOBII_SDK_PARAM_TYPE_STRING,
            TOBII_SDK_PARAM_TYPE_BLOB,
            TOBII_SDK_PARAM_TYPE_VECTOR,
            TOBII_SDK_PARAM_TYPE_NODE_PROLOG,
            /// <summary>
            /// The explicit 11 equals the value the count would reach anyway after NODE_PROLOG at
            /// 10, and UINT64 follows as 12.
            /// </summary>
            TOBII_SDK_PARAM_TYPE_INT64 = 11,
            TOBII_SDK_PARAM_TYPE_UINT64,
        };
}
