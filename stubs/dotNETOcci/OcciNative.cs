// Stand-in for the native OCCI client library: the four enums, the native record layouts and the
// native half of OCCI_VALUE that the managed wrapper (dotNETOcci) compiles against. Nothing in
// the simulated library hands native records around, so the set/get methods are never called.
using System;

namespace dotNETOcci
{
    /// <summary>
    /// Datatypes of item values. String types carry OCCI_VALUE.OCCI_DT_MASK_STRING (0x100) and
    /// every array type is its element type | OCCI_VALUE.OCCI_DT_MASK_ARRAY (0x1000).
    /// </summary>
    public enum OCCI_DATATYPE : uint
    {
        OCCI_DT_EMPTY = 0x0000,
        OCCI_DT_BOOL = 0x0001,
        OCCI_DT_CHAR = 0x0002,
        OCCI_DT_UCHAR = 0x0003,
        OCCI_DT_SHORT = 0x0004,
        OCCI_DT_USHORT = 0x0005,
        OCCI_DT_INT = 0x0006,
        OCCI_DT_UINT = 0x0007,
        OCCI_DT_LONG = 0x0008,
        OCCI_DT_ULONG = 0x0009,
        OCCI_DT_FLOAT = 0x000A,
        OCCI_DT_REAL = 0x000B,
        OCCI_DT_TIMESTAMP = 0x000C,
        OCCI_DT_BLOB = 0x000D,
        OCCI_DT_STRING = 0x0101,
        OCCI_DT_WSTRING = 0x0102,
        OCCI_DT_BOOL_ARRAY = 0x1001,
        OCCI_DT_CHAR_ARRAY = 0x1002,
        OCCI_DT_UCHAR_ARRAY = 0x1003,
        OCCI_DT_SHORT_ARRAY = 0x1004,
        OCCI_DT_USHORT_ARRAY = 0x1005,
        OCCI_DT_INT_ARRAY = 0x1006,
        OCCI_DT_UINT_ARRAY = 0x1007,
        OCCI_DT_LONG_ARRAY = 0x1008,
        OCCI_DT_ULONG_ARRAY = 0x1009,
        OCCI_DT_FLOAT_ARRAY = 0x100A,
        OCCI_DT_REAL_ARRAY = 0x100B,
        OCCI_DT_TIMESTAMP_ARRAY = 0x100C,
        OCCI_DT_BLOB_ARRAY = 0x100D,
        OCCI_DT_STRING_ARRAY = 0x1101,
        OCCI_DT_WSTRING_ARRAY = 0x1102,
        OCCI_STRING = OCCI_DT_STRING,
        OCCI_BLOB = OCCI_DT_BLOB,
    }

    public enum OCCI_BYTE_ORDER
    {
        OCCI_BO_LITTLE = 0,
        OCCI_BO_BIG = 1,
    }

    public enum OCCI_ERROR_CATEGORY
    {
        OCCI_ERR_CATEGORY_DIO = 1,
        OCCI_ERR_CATEGORY_DA = 2,
        OCCI_ERR_CATEGORY_AE = 3,
        OCCI_ERR_CATEGORY_INTERNAL = 4,
        OCCI_ERR_CATEGORY_LINK_MAINT = 5,
    }

    public enum DATA_TRACE_STATE
    {
        DATA_TRACE_STOPPED = 0,
        DATA_TRACE_RUNNING = 1,
    }

    public struct tagOCCI_UTC { public long seconds; public uint nanoseconds; }
    public struct tagOCCI_VALUE { public uint datatype; public IntPtr value; public uint count; public uint len; }
    public struct tagOCCI_ERROR
    {
        public int error_code; public int category; public sbyte info; public sbyte function; public sbyte file;
        public int line; public tagOCCI_UTC utc; public uint thread_id; public uint process_id; public sbyte process_name;
    }
    public struct tagOCCI_ITEM_DESC { public uint item_handle; public IntPtr name; public IntPtr desc; public int rwflag; public uint datatype; public uint count_elements; public uint max_len; }
    public struct tagOCCI_ITEM_QUALITY { public uint major_quality; public uint minor_quality; public tagOCCI_UTC utc; }
    public struct tagOCCI_ITEM_ERROR { public int item_error; public sbyte reason; }
    public struct tagOCCI_POLICY { public int level; public uint id; public tagOCCI_VALUE value; }
    public struct tagOCCI_ITEM_PROPERTY { public IntPtr name; public tagOCCI_VALUE value; }
    public struct tagOCCI_ITEM_PROPERTY_SET { public uint count; public IntPtr list; }
    public struct tagOCCI_EVENT_TYPE_DESC { public IntPtr name; public IntPtr desc; public uint event_type_id; }
    public struct tagOCCI_ITEM_NODE { public IntPtr name; public int type; }
    public struct tagOCCI_ITEM_NODE_SET { public uint count; public IntPtr list; }
    public struct tagOCCI_VARIABLE { public uint id; public IntPtr name; }
    public struct tagOCCI_DATE { public ushort year; public ushort month; public ushort day; }
    public struct tagOCCI_DATA_TRACE_VALUE { public uint index; public tagOCCI_ITEM_QUALITY item_quality; public tagOCCI_VALUE item_value; }
    public struct tagOCCI_READ_ITEM_DESC { public uint item_handle; public IntPtr name; public uint count_elements; public uint datatype; public uint max_len; }
    public struct tagOCCI_WRITE_ITEM_DESC { public uint item_handle; public IntPtr name; }
    public struct tagOCCI_VERSION { public ushort major; public ushort minor; public ushort build; public ushort patch; public tagOCCI_DATE version_date; }

    public partial class OCCI_VALUE
    {
        /// <summary>
        /// Native value records never reach the simulated library.
        /// </summary>
        unsafe internal void set(tagOCCI_VALUE* u_occi_value)
        {
            throw new NotSupportedException("native OCCI values are not available");
        }

        unsafe internal void get(tagOCCI_VALUE* u_occi_value)
        {
            throw new NotSupportedException("native OCCI values are not available");
        }

        unsafe internal static DateTimeOffset? occi_utc_to_dto(tagOCCI_UTC* utc)
        {
            if (utc == null)
                return null;
            return DateTimeOffset.FromUnixTimeSeconds(utc->seconds).AddTicks(utc->nanoseconds / 100);
        }
    }
}
