/*
 * Abstract receiver for a data trace: subclasses get batches of traced values, a stop notice, and
 * each state change with its time and error code.
 */
using System;
using System.Collections.Generic;
using dotNETOcci;

namespace dotNETOcci.Dio.Da
{
    public abstract class DataTraceCallback
    {
        public abstract void notify(IList<OCCI_DATA_TRACE_VALUE> data_trace_values);

        public abstract void trace_stopped();

        public abstract void state_changed(DATA_TRACE_STATE old_state, DATA_TRACE_STATE new_state, DateTimeOffset timestamp, Int32 error_code);
    }
}
