namespace MiveTra.Base
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;

    using MiveTra.Base.Logging;

    /// <summary>
    /// Helper class for starting and stopping processes.
    /// </summary>
    public static class ProcessManager
    {
        private static readonly ILogger _Logger = LogManager.GetLogger(typeof(ProcessManager));

        /// <summary>
        /// Start the specified executable in a different process.
        /// </summary>
        /// <param name="exe">The executable's to start. If contains <c>%variable%</c>, it will be expanded using <see cref="Environment.ExpandEnvironmentVariables"/>.</param>
        /// <param name="args">Startup parameter for the executable, can be null. If contains <c>%variable%</c>, it will be expanded using <see cref="Environment.ExpandEnvironmentVariables"/>.</param>
        /// <param name="workingDirectory">Working directory of executable. If contains <c>%variable%</c>, it will be expanded using <see cref="Environment.ExpandEnvironmentVariables"/>.</param>
        /// <param name="appearance">Determines how the process is appeared. <see cref="StartupAppearance"/>.</param>
        /// <param name="waitForExitTimeoutInMilliseconds">Timeout to wait until 
        /// the process is finished. 0 does not wait, -1 will wait infinitely</param>
        /// <param name="processId">Id of started process. Will be set for any return value.</param>
        /// <returns><c>true</c>, if the process was started successfully, otherwise <c>false</c></returns>
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "5#", Justification = "In diesem Fall ist ein out parameter sinnvoll, da alles andere zu aufwendig wäre")]
        public static bool StartProcess(string exe, string args, string workingDirectory, StartupAppearance appearance, int waitForExitTimeoutInMilliseconds, out int processId)
        {
            // Set before any exit so the out value is 0 when no process is found or started.
            processId = 0;

            if (exe == null)
            {
                throw new ArgumentNullException("exe");
            }

            var startinfo = new System.Diagnostics.ProcessStartInfo();
            startinfo.FileName = Environment.ExpandEnvironmentVariables(exe);


            // Only rooted paths are checked up front; relative names are left to the system search
            // on start.
            if (System.IO.Path.IsPathRooted(startinfo.FileName))
            {
                if (!File.Exists(startinfo.FileName))
                {
                    _Logger.ErrorFormat(@"Cannot start the process '{0}' because the file does not exist", startinfo.FileName);
                    return false;
                }
            }

            if (!string.IsNullOrWhiteSpace(workingDirectory))
            {
                workingDirectory = Environment.ExpandEnvironmentVariables(workingDirectory);
                // A missing working directory is only logged, and the process still starts in the
                // default directory.
                if (!Directory.Exists(workingDirectory))
                {
                    _Logger.WarnFormat(@"The given working directory '{1}' does not exist for process '{0}'!", startinfo.FileName, workingDirectory);
                }
                else
                {
                    startinfo.WorkingDirectory = workingDirectory;
                }
            }

            if (args != null)
            {
                args = Environment.ExpandEnvironmentVariables(args);
                startinfo.Arguments = args;
            }

            // Shell execution lets documents and PATH lookups open; Hidden turns it off below,
            // because CreateNoWindow is honoured only without the shell.
            startinfo.UseShellExecute = true;
            startinfo.WindowStyle = appearance == StartupAppearance.Maximized ? System.Diagnostics.ProcessWindowStyle.Maximized : System.Diagnostics.ProcessWindowStyle.Normal;

            if (appearance == StartupAppearance.Hidden)
            {
                startinfo.CreateNoWindow = true;
                startinfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                startinfo.UseShellExecute = false;
            }

            try
            {
                using (System.Diagnostics.Process p = System.Diagnostics.Process.Start(startinfo))
                {
                    // With the shell, Start can return null when an existing process handled the
                    // request; this counts as success with processId staying 0.
                    if (p == null)
                    {
                        return true;
                    }

                    processId = p.Id;
                    // 0 means do not wait; -1 waits with no limit.
                    if (waitForExitTimeoutInMilliseconds != 0)
                    {
                        p.WaitForExit(waitForExitTimeoutInMilliseconds);
                        // On timeout the process keeps running; only false is returned, and
                        // processId is already set.
                        if (!p.HasExited)
                        {
                            _Logger.ErrorFormat(@"The process '{0}' did not return in time ({1} ms)", startinfo.FileName, waitForExitTimeoutInMilliseconds);
                            return false;
                        }
                    }

                }
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                _Logger.Error(null, e);
                return false;
            }

            return true;
        }


        /// <summary>
        /// Maps the flag onto Maximized or Normal; this overload can never ask for Hidden.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "5#", Justification = "In diesem Fall ist ein out parameter sinnvoll, da alles andere zu aufwendig wäre")]
        public static bool StartProcess(string exe, string args, string workingDirectory, bool startMaximized, int waitForExitTimeoutInMilliseconds, out int processId)
        {
            var startupAppearance = startMaximized ? StartupAppearance.Maximized : StartupAppearance.Normal;
            return StartProcess(exe, args, workingDirectory, startupAppearance, waitForExitTimeoutInMilliseconds, out processId);
        }


        /// <summary>
        /// Start the specified executable in a different process.
        /// </summary>
        /// <param name="exe">The executable's to start. If contains <c>%variable%</c>, it will be expanded using <see cref="Environment.ExpandEnvironmentVariables"/>.</param>
        /// <param name="args">Startup parameter for the executable, can be null. If contains <c>%variable%</c>, it will be expanded using <see cref="Environment.ExpandEnvironmentVariables"/>.</param>
        /// <param name="workingDirectory">Working directory of executable. If contains <c>%variable%</c>, it will be expanded using <see cref="Environment.ExpandEnvironmentVariables"/>.</param>
        /// <param name="startMaximized">Whether the process window is started maximized.</param>
        /// <param name="waitForExitTimeoutInMilliseconds">Timeout to wait until 
        /// the process is finished. 0 does not wait, -1 will wait infinitely</param>
        /// <returns><c>true</c>, if the process was started successfully, otherwise <c>false</c></returns>
        public static bool StartProcess(string exe, string args, string workingDirectory, bool startMaximized = false, int waitForExitTimeoutInMilliseconds = 0)
        {
            int processId;
            return StartProcess(exe, args, workingDirectory, startMaximized, waitForExitTimeoutInMilliseconds, out processId);
        }

        /// <summary>
        /// Terminates the specified process if it is running.
        /// </summary>
        /// <param name="exe">The executables path. Must not be <c>null</c>.</param>
        /// <param name="timeoutInMilliseconds">Timout in milliseconds.</param>
        /// <param name="forceHardAbort">Do a <c>process.Kill</c> if the process when the process does not quit after the given timeout.</param>
        /// <returns><c>true</c>, if all processes were terminated, otherwise <c>false</c></returns>
        public static bool TerminateProcess(string exe, int timeoutInMilliseconds, bool forceHardAbort)
        {
            if (exe == null)
            {
                throw new ArgumentNullException("exe");
            }

            // Matches by process name only, so every running process with that name is affected,
            // whatever its path.
            var exeNameWithoutFileExtension = System.IO.Path.GetFileNameWithoutExtension(exe);

            var processes = System.Diagnostics.Process.GetProcessesByName(exeNameWithoutFileExtension);
            var allProcesses = new List<System.Diagnostics.Process>();
            var tasks = new List<Task>();
            foreach (var process in processes)
            {
                try
                {
                    allProcesses.Add(process);

                    // Asks politely first; processes without a main window ignore this and need
                    // the timeout or Kill.
                    process.CloseMainWindow();

                    // A local copy, so each task captures its own process and not the shared loop
                    // variable.
                    var processClosure = process;
                    var waitForExitTask = Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            processClosure.WaitForExit(timeoutInMilliseconds);
                        }
                        catch (Exception e)
                        {
                            _Logger.Info(null, e);
                        }

                    });
                    // The waits run in parallel, so the whole call takes about one timeout rather
                    // than one per process.
                    tasks.Add(waitForExitTask);
                }
                catch (ArgumentException)
                {
                    // The process may already be terminated. Thats ok.
                }
                catch (Exception e)
                {
                    _Logger.Warn(null, e);
                }
            }

            // Wait until all the processes are finished
            Task.WaitAll(tasks.ToArray(), timeoutInMilliseconds);

            bool terminatedSuccessfully = true;

            foreach (var p in allProcesses)
            {
                try
                {
                    if (!p.HasExited)
                    {
                        if (forceHardAbort)
                        {
                            p.Kill();
                            // Kill returns at once; this waits up to 2000 ms for the process to
                            // actually end.
                            p.WaitForExit(2000);
                            if (!p.HasExited)
                            {
                                terminatedSuccessfully = false;
                            }
                        }
                        else
                        {
                            terminatedSuccessfully = false;
                        }
                    }
                }
                catch (InvalidOperationException)
                {
                    // The process has already exited. Thats ok.
                }
                catch (Exception e)
                {
                    _Logger.Warn(null, e);
                    terminatedSuccessfully = false;
                }
                finally
                {
                    // Every handle collected is disposed, whatever the result.
                    p.Dispose();
                }
            }

            return terminatedSuccessfully;
        }
    }
}
