/*
 * Resolves machine paths and numbers from environment variables, with one GetValue overload for
 * each kind of installation. The PowerControlV1 and V2 overloads first require a base machine path
 * from the machine-level environment and build the data, script and report paths under it, while
 * numbers come from the process environment. The AV overload needs no variable and builds on the
 * common application data folder. FolderHelper in ConstantDefinitions picks the overload from the
 * installation target and caches its answers.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using Microsoft.Win32;
using System.Security.AccessControl;
using log4net.Util;
using System.IO;

namespace log4net.Util
{
    public static class FentavanVariables
    {
        #region private members

        #region constant definitions
        /* Environment Variable Names */
        private static readonly string _Homagcontroltype = "HGCTRLTYPE";
        /// <summary>
        /// These are the base path variables for each version; each GetValue overload reads its own
        /// one at machine scope.
        /// </summary>
        private static readonly string _Pcv1_homagpath = "HOMAGPATH";
        private static readonly string _Pcv2_machinepath = "HGMACHINEPATH";
        private static readonly string _Pcv1_machineNumber = "HOMAGMACHINENUMBER";
        private static readonly string _Pcv2_machineNumber = "HGMACHINENUMBER";
        private static readonly string _Pcv1_groupNumber = "GROUPNUMBER";
        private static readonly string _Pcv2_groupNumber = "HGNWGROUPNUMBER";
        private static readonly string _Pcv2_reportData = "HGREPORTDATAPATH";
        private static readonly string _Pcv1_pcNumber = "PCNUMBER";
        private static readonly string _Pcv2_pcNumber = "HGNWPCNUMBER";

        /* FentavanPath/HgMachinePath extension variables */
        private static readonly string _FentavanCommonDataPathExtension = "Fentavan Group";
        private static readonly string _HomagdatapathExtensionV1 = "a1";
        private static readonly string _HomagdatapathExtensionV2 = "data";
        /// <summary>
        /// Built from the field above, which the static initializers set first because it is
        /// declared earlier. On Windows this gives "data\scripts".
        /// </summary>
        private static readonly string _HomagscriptpathExtensionV2 = Path.Combine(_HomagdatapathExtensionV2, "scripts");
        #endregion
        #endregion
        /// <summary>
        /// Collects the five log4net property names defined in ConstantDefinitions, reading them
        /// when this class's static fields are initialized.
        /// </summary>
        internal static readonly List<object> InternalDefinedProperties = new List<object>
        {
            ConstantDefinitions.hostNameProperty,
            ConstantDefinitions.applicationNameProperty,
            ConstantDefinitions.instanceNameProperty,
            ConstantDefinitions.loggingPathProperty,
            ConstantDefinitions.machineNumberProperty
        };

        #region public members
        /// <summary>
        /// These expose the names of the base path and control type variables, not their values.
        /// </summary>
        public static string EV_PC_V1 { get { return _Pcv1_homagpath; } }
        public static string EV_PC_V2 { get { return _Pcv2_machinepath; } }
        public static string EV_CTRLTYPE { get { return _Homagcontroltype; } }
        #endregion

        #region friend members

        internal enum FentavanVariablesPowerControlV1
        {
            MACHINENUMBER,
            GROUPNUMBER,
            PCNUMBER,
            MACHINEPATH,
            DATAPATH,
            REPORTDATAPATH
        }
        internal enum FentavanVariablesPowerControlV2
        {
            MACHINENUMBER,
            GROUPNUMBER,
            PCNUMBER,
            MACHINEPATH,
            DATAPATH,
            SCRIPTPATH,
            REPORTDATAPATH
        }
        internal enum FentavanVariablesAV
        {
            DATAPATH,
            SCRIPTPATH,
            REPORTDATAPATH,
        }

        /// <summary>
        /// yet no way to detect the hgctrltype
        /// </summary>
        /// <returns></returns>
        internal static string GetValue(FentavanVariablesPowerControlV1 variable)
        {
            // The base path is required for every variable, including the numbers that do not use
            // it. A missing HOMAGPATH at machine scope throws NullReferenceException before the
            // switch.
            string path = Environment.GetEnvironmentVariable(_Pcv1_homagpath, System.EnvironmentVariableTarget.Machine);
            if (path == null)
                throw new NullReferenceException(String.Format("EnvironmentVariable [{0}] not defined", _Pcv1_homagpath));

            switch (variable)
            {
                case FentavanVariablesPowerControlV1.REPORTDATAPATH:
                    try
                    {
                        string sPath = Path.Combine(path, "upload");
                        sPath = Path.Combine(sPath, "trace");
                        return sPath;
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                case FentavanVariablesPowerControlV1.MACHINEPATH:
                    return path;
                case FentavanVariablesPowerControlV1.DATAPATH:
                    // A base of "C:\M" gives "C:\M\a1".
                    return Path.Combine(path, _HomagdatapathExtensionV1);
                case FentavanVariablesPowerControlV1.GROUPNUMBER:
                    // Numbers are read from the process environment, not from machine scope. A
                    // missing one gives null with a warning, and ConstantDefinitions does not
                    // cache that null.
                    string groupNumber = Environment.GetEnvironmentVariable(_Pcv1_groupNumber);
                    if (groupNumber == null)
                        LogLog.Warn(String.Format("EnvironmentVariable [{0}] not defined", _Pcv1_groupNumber));
                    return groupNumber;
                case FentavanVariablesPowerControlV1.PCNUMBER:
                    string pcNumber = Environment.GetEnvironmentVariable(_Pcv1_pcNumber);
                    if (pcNumber == null)
                        LogLog.Warn(String.Format("EnvironmentVariable [{0}] not defined", _Pcv1_pcNumber));
                    return pcNumber;
                case FentavanVariablesPowerControlV1.MACHINENUMBER:
                    string mNumber = Environment.GetEnvironmentVariable(_Pcv1_machineNumber);
                    if (mNumber == null)
                        LogLog.Warn(String.Format("EnvironmentVariable [{0}] not defined", _Pcv1_machineNumber));
                    return mNumber;
                default:
                    return null;
            }
        }

        internal static string GetValue(FentavanVariablesPowerControlV2 variable)
        {
            // Follows the same base-path rule as the V1 overload, using HGMACHINEPATH.
            string path = Environment.GetEnvironmentVariable(_Pcv2_machinepath, System.EnvironmentVariableTarget.Machine);
            if (path == null)
                throw new NullReferenceException(String.Format("EnvironmentVariable [{0}] not defined", _Pcv2_machinepath));

            switch (variable)
            {
                case FentavanVariablesPowerControlV2.REPORTDATAPATH:
                    // Taken from the process environment rather than built from the base path. A
                    // missing variable returns null without a warning.
                    string sPath = Environment.GetEnvironmentVariable(_Pcv2_reportData);
                    return sPath;
                case FentavanVariablesPowerControlV2.MACHINEPATH:
                    return path;
                case FentavanVariablesPowerControlV2.DATAPATH:
                    // A base of "D:\H" gives "D:\H\data" here and "D:\H\data\scripts" for
                    // SCRIPTPATH.
                    return Path.Combine(path, _HomagdatapathExtensionV2);
                case FentavanVariablesPowerControlV2.SCRIPTPATH:
                    return Path.Combine(path, _HomagscriptpathExtensionV2);
                case FentavanVariablesPowerControlV2.GROUPNUMBER:
                    // Unlike V1, a missing number throws NullReferenceException instead of warning
                    // and returning null.
                    string groupNumber = Environment.GetEnvironmentVariable(_Pcv2_groupNumber);
                    if (groupNumber == null)
                        throw new NullReferenceException(String.Format("EnvironmentVariable [{0}] not defined", _Pcv2_groupNumber));
                    return groupNumber;
                case FentavanVariablesPowerControlV2.PCNUMBER:
                    string pcNumber = Environment.GetEnvironmentVariable(_Pcv2_pcNumber);
                    if (pcNumber == null)
                        throw new NullReferenceException(String.Format("EnvironmentVariable [{0}] not defined", _Pcv2_pcNumber));
                    return pcNumber;
                case FentavanVariablesPowerControlV2.MACHINENUMBER:
                    string mNumber = Environment.GetEnvironmentVariable(_Pcv2_machineNumber);
                    if (mNumber == null)
                        throw new NullReferenceException(String.Format("EnvironmentVariable [{0}] not defined", _Pcv2_machineNumber));
                    return mNumber;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Needs no environment variable: both DATAPATH and SCRIPTPATH are the "Fentavan Group"
        /// folder under CommonApplicationData, and REPORTDATAPATH returns null.
        /// </summary>
        internal static string GetValue(FentavanVariablesAV variable)
        {
            // The path is built before the switch, even for REPORTDATAPATH, which does not use it.
            string path = Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), _FentavanCommonDataPathExtension);
            switch (variable)
            {
                case FentavanVariablesAV.DATAPATH:
                    return path;
                case FentavanVariablesAV.SCRIPTPATH:
                    return path;
                default:
                    return null;
            }
        }
        #endregion
    }
}
