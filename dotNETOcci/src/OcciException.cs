/*
 * Exception carrying an error code, a category and info text, plus where and when the error arose:
 * function, file, line, time, thread and process. One constructor converts a native error struct;
 * the other two build the same data from managed values and stamp the current time, thread and
 * process. Message is rebuilt from code, category and info on each read, ignoring the base
 * message.
 */
using System;

namespace dotNETOcci
{
    [Serializable]
    public class OcciException : Exception
    {
        private OCCI_ERROR_CODE _error_code;
        private OCCI_ERROR_CATEGORY _category;
        private String _function;
        private String _file;
        private Int32 _line;
        private String _info;
        /// <summary>
        /// Held as ValueType so it can store either the boxed DateTimeOffset converted from a
        /// native time or null when that conversion yields none.
        /// </summary>
        private ValueType _utc;
        private UInt32 _process_id;
        private UInt32 _thread_id;
        private String _process_name;

        public OCCI_ERROR_CODE error_code
        {
            get
            {
                return _error_code;
            }

            set
            {
                _error_code = value;
            }
        }

        public OCCI_ERROR_CATEGORY category
        {
            get
            {
                return _category;
            }

            set
            {
                _category = value;
            }
        }

        public String function
        {
            get
            {
                return _function;
            }

            set
            {
                _function = value;
            }
        }

        public String file
        {
            get
            {
                return _file;
            }

            set
            {
                _file = value;
            }
        }

        public Int32 line
        {
            get
            {
                return _line;
            }

            set
            {
                _line = value;
            }
        }

        public String info
        {
            get
            {
                return _info;
            }

            set
            {
                _info = value;
            }
        }

        public ValueType utc
        {
            get
            {
                return _utc;
            }

            set
            {
                _utc = value;
            }
        }

        public UInt32 process_id
        {
            get
            {
                return _process_id;
            }

            set
            {
                _process_id = value;
            }
        }

        public UInt32 thread_id
        {
            get
            {
                return _thread_id;
            }

            set
            {
                _thread_id = value;
            }
        }

        public String process_name
        {
            get
            {
                return _process_name;
            }

            set
            {
                _process_name = value;
            }
        }

        /// <summary>
        /// For code X, category Y and info "bad" this returns "OCCI_ERROR: X, category: Y, info:
        /// 'bad'"; function, file and line are not included.
        /// </summary>
        public override string Message
        {
            get
            {
                String _message = null;

                _message = "OCCI_ERROR: ";
                _message = _message + ((OCCI_ERROR_CODE)error_code).ToString();
                _message = _message + ", category: " + ((OCCI_ERROR_CATEGORY)category).ToString();
                _message = _message + ", info: '" + info + "'";

                return _message;
            }
        }

        /// <summary>
        /// The text fields are character buffers inside the native struct, so their own addresses
        /// are passed and each string ends at the first zero byte. The base is constructed with no
        /// message and no inner exception.
        /// </summary>
        unsafe internal OcciException(tagOCCI_ERROR* occi_error)
        {
            error_code = (OCCI_ERROR_CODE)occi_error->error_code;
            category = (OCCI_ERROR_CATEGORY)occi_error->category;
            info = new String((sbyte*) &(occi_error->info));
            function = new String((sbyte*) &(occi_error->function));
            file = new String((sbyte*) &(occi_error->file));
            line = occi_error->line;
            // A null result from the conversion leaves utc null rather than throwing.
            utc = OCCI_VALUE.occi_utc_to_dto(&(occi_error->utc));
            thread_id = (UInt32) occi_error->thread_id;
            process_id = (UInt32) occi_error->process_id;
            process_name = new String((sbyte*) &(occi_error->process_name));
        }

        /// <summary>
        /// Wraps an inner exception; the base gets an empty message, which Message replaces anyway.
        /// The time is local with its offset, and the thread id is the managed id, not the
        /// operating system's.
        /// </summary>
        internal OcciException(OCCI_ERROR_CODE error_code, OCCI_ERROR_CATEGORY category, String info, String function, String file, Int32 line, Exception inner)
            :base("", inner)
        {
            this.error_code = error_code;
            this.category = category;
            this.info = info;
            this.function = function;
            this.file = file;
            this.line = line;
            this.utc = DateTimeOffset.Now;
            this.thread_id = (UInt32) System.Threading.Thread.CurrentThread.ManagedThreadId;
            this.process_id = (UInt32) System.Diagnostics.Process.GetCurrentProcess().Id;
            this.process_name = System.Diagnostics.Process.GetCurrentProcess().ProcessName;
        }

        /// <summary>
        /// Same as the constructor above but without an inner exception, so InnerException stays
        /// null.
        /// </summary>
        internal OcciException(OCCI_ERROR_CODE error_code, OCCI_ERROR_CATEGORY category, String info, String function, String file, Int32 line)
        {
            this.error_code = error_code;
            this.category = category;
            this.info = info;
            this.function = function;
            this.file = file;
            this.line = line;
            this.utc = DateTimeOffset.Now;
            this.thread_id = (UInt32)System.Threading.Thread.CurrentThread.ManagedThreadId;
            this.process_id = (UInt32)System.Diagnostics.Process.GetCurrentProcess().Id;
            this.process_name = System.Diagnostics.Process.GetCurrentProcess().ProcessName;
        }
    }
}
