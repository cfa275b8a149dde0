/*
 * A policy setting made of a level, a numeric id and a value, with the static fields giving policy
 * ids. set copies a native policy into this object, and get writes this object back into a native
 * policy, so the two run in opposite directions.
 */
using System;

namespace dotNETOcci
{
    public class OCCI_POLICY
    {
        public static UInt32 OCCI_PO_COMMANDLINE_ARGS = 1;
        public static UInt32 OCCI_PO_EV_UPDATE_RATE = 2;
        public static UInt32 OCCI_PO_DA_UPDATE_RATE = 3;
        public static UInt32 OCCI_PO_SHM_SYNCHRONIZED_PROCS = 4;
        public static UInt32 OCCI_PO_SHM_ITEMVALUE_OFFSET_BY_OCCI = 5;
        public static UInt32 OCCI_PO_SHM_SUPPRESS_SHM2DIO_SERVER = 6;
        public static UInt32 OCCI_PO_USE_OWN_THREAD_FOR_ASYNC_CALLS = 7;
        public static UInt32 OCCI_PO_AUTO_RECONNECT_SESSION = 8;
        public static UInt32 OCCI_PO_AUTO_RECONNECT_SESSION_TIMEOUT = 9;
        public static UInt32 OCCI_PO_GARBAGE_COLLECT_SESSIONS = 10;
        public static UInt32 OCCI_PO_SERVER_CALL_BY_HOOK_TIMEOUT = 11;
    
        private OCCI_POLICY_LEVEL _level;
        private UInt32 _id;
        private OCCI_VALUE _value;

        public OCCI_POLICY_LEVEL level
        {
            get
            {
                return _level;
            }
            set
            {
                _level = value;
            }
        }

        public UInt32 id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        public OCCI_VALUE value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }

        /// <summary>
        /// Fills the existing value object instead of creating one, so value must be assigned
        /// before this call.
        /// </summary>
        unsafe internal void set(tagOCCI_POLICY* u_occi_policy)
        {
            Int32 i = 0;
            // level is read as Int32 and cast to the enum; get casts it back to Int32, so unnamed
            // levels survive a round trip.
            i = u_occi_policy->level;
            level = (OCCI_POLICY_LEVEL)i;
            id = (UInt32) u_occi_policy->id;
            value.set(&(u_occi_policy->value));
        }

        unsafe internal void get(tagOCCI_POLICY* u_occi_policy)
        {
            u_occi_policy->level = (Int32) level;
            u_occi_policy->id = id;
            // value.get writes the managed value into the native value field, the reverse of
            // value.set in the method above.
            value.get(&(u_occi_policy->value));
        }

    }
}
