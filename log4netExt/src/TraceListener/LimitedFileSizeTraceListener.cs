/*
 * A System.Diagnostics trace listener that writes either to a writer or stream handed to a
 * constructor or to a file it opens by name. For a file, each Write and WriteLine calls
 * EnsureWriter to open the file, writes the message, and then ReleaseWriter closes the file again,
 * so the file's size is checked on every message. When a file has reached MaxLogFileSize,
 * EnsureWriter moves it into numbered backups (name.1, name.2 and so on) through
 * RollOverRenameFiles and RollFile, keeping at most MaxSizeRollBackups of them. Both limits are
 * read once from the listener's configuration attributes.
 */
using System;
using System.Diagnostics;
using System.IO;
using log4net;
using log4net.Util;

namespace log4net.TraceListener
{
	public class LimitedFileSizeTraceListener : System.Diagnostics.TraceListener
	{
        public const string InstructionPrefixString = "LOGGINGINSTRUCTION:";
		private bool _ShowTime;
		private string _FileName;
		private Stream _Stream;
		/// <summary>
        /// public writer to be user from UserLog Nuget Package
        /// </summary>
        internal TextWriter _Writer;
        /// <summary>
        /// Always -1 here, so whether RollOverRenameFiles renames anything depends only on
        /// MaxSizeRollBackups being non-zero.
        /// </summary>
        private int m_countDirection = -1;
        /// <summary>
        /// Counts the backups this instance has made. It starts at 0 and is not read from disk, so
        /// backups left by earlier runs are overwritten from ".1" upward.
        /// </summary>
        private int m_curSizeRollBackups;
        /// <summary>
        /// Int32.MinValue marks a limit that has not yet been read from Attributes, and the same
        /// holds for _MaxSizeRollBackups.
        /// </summary>
        private int _MaxLogFileSize = Int32.MinValue;
        /// <summary>
        /// True only while _Writer was opened on _FileName by EnsureWriter. ReleaseWriter and the
        /// size check act only in that case.
        /// </summary>
        private bool _StreamBuildInternally = false;

        private int _MaxSizeRollBackups = Int32.MinValue;

        public int MaxLogFileSize
        {
            get
            {
                // The key match ignores case. An unparsable value leaves 0 from TryParse, which is
                // then raised to 1024, so "500" and "abc" both give 1024. With no such attribute
                // the default of 2097152 bytes stays.
                if (_MaxLogFileSize == Int32.MinValue)
                {
                    _MaxLogFileSize = 2097152; // default

                    foreach (System.Collections.DictionaryEntry item in Attributes)
                    {
                        if (item.Key.ToString().ToLower() == "maxlogfilesize")
                        {
                            int.TryParse(item.Value.ToString(), out _MaxLogFileSize);
                            if (_MaxLogFileSize < 1024)
                            {
                                _MaxLogFileSize = 1024;
                            }
                        }
                    }
                }
                return _MaxLogFileSize;
            }
            set
            {
            }
        }
        public int MaxSizeRollBackups
        {
            get
            {
                if (_MaxSizeRollBackups == Int32.MinValue)
                {
                    _MaxSizeRollBackups = 2; // default
  
                    foreach (System.Collections.DictionaryEntry item in Attributes)
                    {
                        if (item.Key.ToString().ToLower() == "maxsizerollbackups")
                        {
                            // Parsed values are clamped to the range 0..10: "25" gives 10, while
                            // "-3" or an unparsable value gives 0, which turns rolling off.
                            int.TryParse(item.Value.ToString(), out _MaxSizeRollBackups);
                            if (_MaxSizeRollBackups > 10)
                            {
                                _MaxSizeRollBackups = 10;
                            }
                            if (_MaxSizeRollBackups < 0)
                            {
                                _MaxSizeRollBackups = 0;
                            }
                        }
                    }
                    
                }
                return _MaxSizeRollBackups;
            }
            set
            {
            }
        }

        public TextWriter Writer
        {
            get
            {
                // Reading this property may open the file, and a file opened here stays open until
                // the next ReleaseWriter or Close.
                EnsureWriter();
                return _Writer;
            }
            set
            {
                _Writer = value;
            }
        }
		public LimitedFileSizeTraceListener() : base()
		{
		}

		public LimitedFileSizeTraceListener(Stream stream) : this(stream, String.Empty)
		{
		}

		public LimitedFileSizeTraceListener(TextWriter writer) : this(writer, String.Empty)
		{
		}

		public LimitedFileSizeTraceListener(string fileName)
		{
			if (String.IsNullOrEmpty(fileName))
			{
				throw new ArgumentNullException("fileName");
			}

			_FileName = fileName;
		}

        public LimitedFileSizeTraceListener(Stream stream, string name) : base(name)
        {
			if (stream == null)
			{
				throw new ArgumentNullException("stream");
			}

            // Kept open across writes; only writers that the listener opened on its file are
            // released after each message.
            _Writer = new StreamWriter(stream);
        }

        public LimitedFileSizeTraceListener(TextWriter writer, string name) : base(name)
        {
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}

            _Writer = writer;
        }

		/// <summary>
		/// Unlike the one-argument form, this one does not check the name. A null name makes
		/// EnsureWriter return false, so nothing is written. An empty name fails in
		/// Path.GetFullPath on the first write, after which _FileName is cleared.
		/// </summary>
		public LimitedFileSizeTraceListener(string fileName, string name)
			: base(name)
		{
			_FileName = fileName;
		}

		public override void Close()
		{
			if (_Writer != null)
			{
				_Writer.Close();
			}

			_Writer = null;
		}

		public override void Flush()
		{
			if (EnsureWriter())
			{
				_Writer.Flush();
			}
		}

		public override void Write(string message)
		{
			// For a file the file is opened here and closed by ReleaseWriter below, even when
			// nothing could be written.
			if (EnsureWriter())
			{
					if (NeedIndent)
					{
						WriteIndent();
					}

					// WriteIndent writes through Write, which releases the writer, so it is
					// ensured again.
					if (EnsureWriter())
					{
						_Writer.Write(message);
					}
			}
            ReleaseWriter();
		}

		public override void WriteLine(string message)
		{
			if (EnsureWriter())
			{
                    if (NeedIndent)
                    {
                        WriteIndent();
                    }
                    if (EnsureWriter())
                    {
						if (_ShowTime)
						{
						  _Writer.WriteLine("[" + DateTime.Now.ToString("HH:mm:ss") + "] " + message);
						}
						else
						{
							_Writer.WriteLine(message);
						}
                    }
				NeedIndent = true;
			}
            ReleaseWriter();
		}

		/// <summary>
		/// Names the configuration attributes that System.Diagnostics accepts for this listener.
		/// MaxLogFileSize and MaxSizeRollBackups read them back from Attributes.
		/// </summary>
		protected override string[] GetSupportedAttributes()
		{
            return new string[] { "MaxLogFileSize", "MaxSizeRollBackups" };
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Close();
			}
		}

        internal void ReleaseWriter()
        {
            // A writer supplied by the caller is left open, and only one opened on _FileName is
            // closed.
            if (!_StreamBuildInternally)
            {
                return;
            }
            _Stream = null;
            if (_Writer != null)
            {
                _Writer.Close();
            }
            _Writer = null;
            _StreamBuildInternally = false;
        }

		internal bool EnsureWriter()
		{
			// Stays true when a writer already exists. Otherwise it is set back to true only if a
			// file is opened below.
			bool created = true;

			if (_Writer == null)
			{
				created = false;

				if (_FileName == null)
				{
					return created;
                }

                string basePath = Path.GetFullPath(_FileName);
                string dirPath = Path.GetDirectoryName(basePath);
                string fname = Path.GetFileName(basePath);
                string prefix = Path.GetFileNameWithoutExtension(fname);
                string suffix = Path.GetExtension(fname);

                // There are two attempts. On an IOException, such as the file being held
                // elsewhere, the second attempt uses a timestamped name in the same folder, so
                // "app.log" becomes for example "app_1432105123.log". _FileName keeps the original
                // name, so the next open tries that name again.
                for (int i = 0; i < 2; ++i)
                {
                    try
                    {
                        FileInfo check = new FileInfo(basePath);
                        // A file already at or over the limit is rolled into the backups first and
                        // then started anew by FileMode.Create.
                        if (check.Exists && check.Length >= MaxLogFileSize)
                        {
                            RollOverRenameFiles(basePath);
                        }
                        // With MaxSizeRollBackups at 0 the rollover renames nothing, so
                        // FileMode.Create truncates the full file in place.
                        FileMode mode = check.Exists == true && check.Length < MaxLogFileSize ? FileMode.Append : FileMode.Create;
                        _Stream = File.Open(basePath, mode, FileAccess.Write, FileShare.ReadWrite);
                        _Writer = new StreamWriter(_Stream);
                        _StreamBuildInternally = true;

                        created = true;
                        break;
                    }
                    catch (IOException)
                    {
                        fname = prefix + "_" + DateTime.Now.ToString("HHmmssffff") + suffix;
                        basePath = Path.Combine(dirPath, fname);
                        continue;
                    }
                    catch (UnauthorizedAccessException)
                    {
                        // An access error, or any other failure including a wrapped RollFile
                        // error, ends the attempts without a retry.
                        break;
                    }
                    catch (System.Exception)
                    {
                        break;
                    }
                }
                // After a failed open _FileName is cleared, so every later call returns false at
                // once and the listener writes nothing more.
                if (created != true)
                {
                    _FileName = null;
                }
			}
			
			// Right after an Append open the length is below the limit, so this mainly fires for a
			// writer kept open through the Writer getter. ClearLog leaves _Writer null while true
			// is still returned, and the second EnsureWriter call in Write and WriteLine then
			// reopens a fresh file.
			if (_Writer != null && _StreamBuildInternally && _Stream.Length > MaxLogFileSize)
			{
				ClearLog(); 
			}
			return created;
		}

        #region roll over code

        # region roll over from log4net framework code

        /// <summary>
        /// just reuse this method
        /// </summary>
        /// <param name="baseFileName"></param>
        protected void RollOverRenameFiles(string baseFileName)
        {
            // Take MaxSizeRollBackups 2 with two backups already made: "log.2" is deleted and the
            // count drops to 1. Then "log.1" becomes "log.2", the count goes back to 2, and "log"
            // becomes "log.1".
            if (MaxSizeRollBackups != 0 && m_countDirection < 0)
            {
                // Delete the oldest file, to keep Windows happy.
                if (m_curSizeRollBackups == MaxSizeRollBackups)
                {
                    System.IO.File.Delete(baseFileName + '.' + MaxSizeRollBackups);
                    m_curSizeRollBackups--;
                }

                // Map {(log.1 -> log.2), (log -> log.1)}
                for (int i = m_curSizeRollBackups; i >= 1; i--)
                {
                    RollFile((baseFileName + "." + (i)), (baseFileName + '.' + (i + 1)));
                }

                m_curSizeRollBackups++;
                RollFile(baseFileName, baseFileName + ".1");
            }
        }
        ///
        /// <summary>
        /// Renames file <paramref name="fromFile"/> to file <paramref name="toFile"/>.
        /// </summary>
        /// <param name="fromFile">Name of existing file to roll.</param>
        /// <param name="toFile">New name for file.</param>
        /// <remarks>
        /// <para>
        /// Renames file <paramref name="fromFile"/> to file <paramref name="toFile"/>. An
        /// existing target file is deleted before the rename occurs.
        /// </para>
        /// </remarks>
        protected void RollFile(string fromFile, string toFile)
        {
            // A missing source is skipped silently. The existing target is deleted outside the
            // try, so a failed delete surfaces as it is, and an IOException there leads
            // EnsureWriter to try a timestamped name.
            if (File.Exists(fromFile))
            {
                // Delete the toFile if it exists
                if (File.Exists(toFile)) File.Delete(toFile);

                // We may not have permission to move the file, per bug report #7585.
                try
                {
                    File.Move(fromFile, toFile);
                }
                catch (Exception moveException)
                {
                    // Wrapping turns any move failure into a plain Exception, which the catch-all
                    // in EnsureWriter treats as a final failure.
                    throw new Exception("Exception while rolling file [" + fromFile + "] -> [" + toFile + "]", moveException);
                }
            }
        }
        # endregion
        /// <summary>
        /// Called from EnsureWriter outside its try block, so an exception raised while rolling
        /// reaches Write or WriteLine. It rolls _FileName, the configured name, even when the open
        /// file was a timestamped fallback.
        /// </summary>
        private void ClearLog()
        {
            _Stream = null;
            _Writer.Close();
            _Writer = null;
            _StreamBuildInternally = false;

            try
            {
                RollOverRenameFiles(_FileName);
            }
            catch (Exception excp)
            {
                throw excp;
            }
        }
        #endregion
    }
}
