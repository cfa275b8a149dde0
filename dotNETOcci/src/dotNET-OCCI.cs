using System.Windows.Forms;

namespace dotNETOcci
{
    /// <summary>
    /// Values are fixed integers, presumably matched to codes from the underlying interface, so
    /// none may be renumbered or reused. Zero is success and every failure is negative, so a check
    /// of "result &lt; 0" catches all errors, including the five codes added below -14.
    /// </summary>
    public enum OCCI_ERROR_CODE
    {
        /// <summary>
        /// Lowest code in the enum. A new failure code must take a value below -19 so existing
        /// numbers keep their meaning.
        /// </summary>
        OCCI_ERR_SERVER_DISCONNECTED = -19,
        /// <summary>
        /// Pairs with OCCI_STATUS_INVALID_ITEMS in OCCI_SERVER_STATE, where the server is running
        /// but its items are invalid.
        /// </summary>
        OCCI_ERR_INVALID_ITEMS = -18,
        OCCI_ERR_INCOMPATIBLE_INTERFACE = -17,
        OCCI_ERR_CONNECTION_TIMEOUT = -16,
        OCCI_ERR_HOST_UNKNOWN = -15,
        /// <summary>
        /// Call timed-out
        /// </summary>
        OCCI_ERR_TIMEOUT = -14,
        /// <summary>
        /// Item already exists.
        /// </summary>
        OCCI_ERR_ALREADY_EXISTS = -13,
        /// <summary>
        ///  not all parameters have been set
        /// </summary>
        OCCI_ERR_NOT_ALL_PARAMETERS_OK = -12,
        /// <summary>
        /// The server has been shut down.
        /// </summary>
        OCCI_ERR_SERVER_SHUTDOWN = -11,
        /// <summary>
        /// there is a specific implementation related error
        /// </summary>
        OCCI_ERR_IMPLEMENTATION = -10,
        /// <summary>
        /// an OCCI exception occured
        /// </summary>
        OCCI_ERR_UNEXPECTED = -9,
        /// <summary>
        /// The node is not synchronized and the managed node has been updated.
        /// </summary>
        OCCI_ERR_NOT_SYNCHRONIZABLE = -8,
        /// <summary>
        /// Node not found
        /// </summary>
        OCCI_ERR_NOT_FOUND = -7,
        /// <summary>
        /// OCCI method not supported
        /// </summary>
        OCCI_ERR_NOT_SUPPORTED = -6,
        /// <summary>
        /// A bad parameter was passed to an OCCI method
        /// </summary>
        OCCI_ERR_INVALID_PARAMETER = -5,
        /// <summary>
        /// memory allocation failed
        /// </summary>
        OCCI_ERR_MEMORY = -4,
        /// <summary>
        /// an error occurs when trying to access the computer on the network
        /// </summary>
        OCCI_ERR_COMMUNICATION = -3,
        /// <summary>
        /// OCCI interface not initialized
        /// </summary>
        OCCI_ERR_INIT = -2,
        /// <summary>
        /// OPC has not been started
        /// </summary>
        OCCI_ERR_SERVER_NOT_AVAILABLE = -1,
        /// <summary>
        /// OCCI method succeeded 
        /// </summary>
        OCCI_ERR_OK = 0,
            
    }

    /// <summary>
    /// Zero means no change, not a state, so a caller that treats any nonzero value as an alarm
    /// state still ignores unchanged events. The declared order, 1 active through 4 all
    /// acknowledged, runs from least to most settled. That ordering is a convention of these values
    /// only, and comparisons across them should be checked against the interface before relying on
    /// it.
    /// </summary>
    public enum OCCI_IO_DIO_EVENTSTATE
    {
        /// <summary>
        /// all events are current and have been acknowledged
        /// </summary>
        OCCI_ALL_ACKNOWLEDGED = 4,
        /// <summary>
        /// current events of the specified category are acknowledged, but at least 1 event is active or has not been acknowledged
        /// </summary>
        OCCI_TYPE_ACKNOWLEDGED = 3,
        /// <summary>
        /// any current events for the specified category are acknowledged, but there are still events active
        /// </summary>
        OCCI_ACKNOWLEDGED = 2,
        /// <summary>
        /// the Alarm condition is in the Alarm state
        /// </summary>
        OCCI_ACTIVE = 1,
        /// <summary>
        /// No change of the event state
        /// </summary>
        NO_EVENTSTATE = 0,
        /// <summary>
        /// Same states under the names the event subscriptions use.
        /// </summary>
        OCCI_IO_DIO_EVENTSTATE_NO = NO_EVENTSTATE,
        OCCI_IO_DIO_EVENTSTATE_ACTIVE = OCCI_ACTIVE,
        OCCI_IO_DIO_EVENTSTATE_ACKNOWLEDGED = OCCI_ACKNOWLEDGED,
        OCCI_IO_DIO_EVENTSTATE_TYPE_ACKNOWLEDGED = OCCI_TYPE_ACKNOWLEDGED,
        OCCI_IO_DIO_EVENTSTATE_ALL_ACKNOWLEDGED = OCCI_ALL_ACKNOWLEDGED,
    }
    /// <summary>
    /// dataitem error codes
    /// </summary>
    public enum OCCI_ITEM_ERRORCODE
    {
        /// <summary>
        /// dataitem is being updated
        /// </summary>
        OCCI_ITEM_ERR_UPDATING_ITEMS = 8,
        /// <summary>
        /// wrong rwflags
        /// </summary>
        OCCI_ITEM_ERR_INVALID_RW_FLAG = 7,
        /// <summary>
        /// value passed is NULL
        /// </summary>
        OCCI_ITEM_ERR_NULL_POINTER = 6,
        /// <summary>
        /// invalid string
        /// </summary>
        OCCI_ITEM_ERR_INVALID_STRLEN = 5,
        /// <summary>
        /// invalid number of array elements
        /// </summary>
        OCCI_ITEM_ERR_INVALID_COUNT_ELEMENTS = 4,
        /// <summary>
        /// the value datatype can't be converted to requested type
        /// </summary>
        OCCI_ITEM_ERR_INVALID_DATATYPE = 3,
        /// <summary>
        /// invalid length of value
        /// </summary>
        OCCI_ITEM_ERR_INVALID_LEN = 2,
        /// <summary>
        /// dataitem does not exist
        /// </summary>
        OCCI_ITEM_ERR_NOT_EXIST = 1,
        /// <summary>
        /// ok
        /// </summary>
        OCCI_ITEM_ERR_OK = 0,
        /// <summary>
        /// ok (name used by the group calls)
        /// </summary>
        OCCI_ERR_SUCCESS = OCCI_ITEM_ERR_OK,
        /// <summary>
        /// item id does not exist (name used by the group calls)
        /// </summary>
        OCCI_ERR_ITEM_ID_NOT_FOUND = OCCI_ITEM_ERR_NOT_EXIST,
        /// <summary>
        /// item id is not well defined
        /// </summary>
        OCCI_ERR_ITEM_ID_DEFINITION = 9,
        /// <summary>
        /// item cannot be activated
        /// </summary>
        OCCI_ERR_ITEM_ACTIVE_NOT_POSSIBLE = 10,
        /// <summary>
        /// value has a type the item does not take
        /// </summary>
        OCCI_ERR_ITEM_INVALID_valueTYPE = 11,
        /// <summary>
        /// item path is not well defined
        /// </summary>
        OCCI_ERR_ITEM_PATH_DEFINITION = 12,
        /// <summary>
        /// output state does not allow the access
        /// </summary>
        OCCI_ERR_ITEM_INVALID_OUTPUT_STATE = 13,
        /// <summary>
        /// item cannot be written
        /// </summary>
        OCCI_ERR_ITEM_WRITE = 14,
        /// <summary>
        /// value format not supported
        /// </summary>
        OCCI_ERR_FORMAT_NOT_SUPPORTED = 15,
    }
    /// <summary>
    /// rw flags
    /// </summary>
    public enum OCCI_ITEM_RWFLAG
    {
        /// <summary>
        /// read/write
        /// </summary>
        OCCI_ITEM_READ_WRITE = 3,
        /// <summary>
        /// write
        /// </summary>
        OCCI_ITEM_WRITE = 2,
        /// <summary>
        /// read
        /// </summary>
        OCCI_ITEM_READ = 1,
        /// <summary>
        /// Same flags under the names the item browser uses.
        /// </summary>
        OCCI_READ_ITEM = OCCI_ITEM_READ,
        OCCI_WRITE_ITEM = OCCI_ITEM_WRITE,
        OCCI_READWRITE_ITEM = OCCI_ITEM_READ_WRITE,
    }
    /// <summary>
    /// major quality flags
    /// </summary>
    public enum OCCI_MAJOR_QUALITY
    {
        /// <summary>
        /// major quality uncertain
        /// </summary>
        OCCI_QUALITY_UNCERTAIN = 4,
        /// <summary>
        /// major quality bad
        /// </summary>
        OCCI_QUALITY_BAD = 2,
        /// <summary>
        /// major quality good
        /// </summary>
        OCCI_QUALITY_GOOD = 1,
    }
    /// <summary>
    /// types of the branches of the namespace tree
    /// </summary>
    public enum OCCI_NODE_TYPE
    {
        /// <summary>
        /// node is a branch
        /// </summary>
        OCCI_NODE_TYPE_BRANCH = 2,
        /// <summary>
        /// node is a leaf
        /// </summary>
        OCCI_NODE_TYPE_LEAF = 1,
    }
    /// <summary>
    /// policy levels
    /// </summary>
    public enum OCCI_POLICY_LEVEL
    {
        /// <summary>
        /// level used by the managed and shadowed OPC communication code
        /// </summary>
        OCCI_POL_COMMUNICATION = 4,
        /// <summary>
        /// level used by the managed application, if policy is attached to an OCCI_DataItem or OCCI_Server object
        /// </summary>
        OCCI_POL_APP = 3,
        /// <summary>
        /// level used by the framework
        /// </summary>
        OCCI_POL_FRAMEWORK = 2,
        /// <summary>
        /// level used for the default policy settings
        /// </summary>
        OCCI_POL_OCCI = 1,
        /// <summary>
        /// the policy must be applied, else the call fails
        /// </summary>
        OCCI_POLICY_REQUIRED = 5,
    }
    /// <summary>
    /// OCCI server status
    /// </summary>
    public enum OCCI_SERVER_STATE
    {
        /// <summary>
        /// server is inside OCCI_Server::UpdateItems()
        /// </summary>
        OCCI_STATUS_UPDATING_ITEMS = 6,
        /// <summary>
        /// The server is running, but his items are invalid.
        /// </summary>
        OCCI_STATUS_INVALID_ITEMS = 5,
        /// <summary>
        /// The server has been shut down.
        /// </summary>
        OCCI_STATUS_SHUTDOWN = 4,
        /// <summary>
        /// The server is in an indeterminate state because of an error. Perform a log of the cause of the error.
        /// </summary>
        OCCI_STATUS_FAILED = 3,
        /// <summary>
        /// The server has been started, and is working.
        /// </summary>
        OCCI_STATUS_RUNNING = 2,
        /// <summary>
        /// Server has been created, but SetContext has not been called.
        /// </summary>
        OCCI_STATUS_INIT = 1,
    }
    /// <summary>
    /// event severity levels
    /// </summary>
    public enum OCCI_SEVERITY
    {
        /// <summary>
        /// low priority event
        /// </summary>
        OCCI_LOW = 5,
        /// <summary>
        /// medium-low priority event
        /// </summary>
        OCCI_MEDIUM_LOW = 4,
        /// <summary>
        /// medium priority event
        /// </summary>
        OCCI_MEDIUM = 3,
        /// <summary>
        /// medium-high priority event
        /// </summary>
        OCCI_MEDIUM_HIGH = 2,
        /// <summary>
        /// high priority event
        /// </summary>
        OCCI_HIGH = 1,
        /// <summary>
        /// event has no severity
        /// </summary>
        NO_SEVERITY = 0,
        /// <summary>
        /// Six syslog-like levels; they do not map onto the five levels above, so they take
        /// values of their own.
        /// </summary>
        OCCI_SEVERITY_EMERGENCY = 6,
        OCCI_SEVERITY_ALERT = 7,
        OCCI_SEVERITY_CRITICAL = 8,
        OCCI_SEVERITY_ERROR = 9,
        OCCI_SEVERITY_WARNING = 10,
        OCCI_SEVERITY_NOTICE = 11,
    }
}
