/*
 * Declares the switches the UI accepts by tagging properties with CommandLineArgument attributes,
 * which the inherited base uses to map each named switch onto a property. InstanceNo defaults to 1
 * when k is not given.
 */
using MiveTra.Base;

namespace RenraTo.MakeST.UI.CommandLine
{
    public class CommandLineArgs : global::MiveTra.Base.CommandLineBase
    {
        int _InstanceNo = 1;
        bool _SilentMode;
        bool _powerTouchAV;
        bool _noPowerTouch;
        bool _forceStoredProcedure;
        bool _showHelp;
        bool _dev;
        /// <summary>
        /// Each bool setter ignores the assigned value and stores true, so a switch can only turn
        /// its flag on; a flag stays false when its switch is absent.
        /// </summary>
        [CommandLineArgument(CommandLineArgumentType.Optional, Name = "silent")]
        public bool SilentMode { get { return _SilentMode; } set { _SilentMode = true; } }
        [CommandLineArgument(CommandLineArgumentType.Optional, Name = "powerTouch")]
        public bool PowerTouchAV { get { return _powerTouchAV; } set { _powerTouchAV = true; } }
        [CommandLineArgument(CommandLineArgumentType.Optional, Name = "noPowerTouch")]
        public bool NoPowerTouch { get { return _noPowerTouch; } set { _noPowerTouch = true; } }

        /// <summary>
        /// Unlike the flags, this setter keeps the value passed in.
        /// </summary>
        [CommandLineArgument(CommandLineArgumentType.Optional, Name = "k")]
        public int InstanceNo { get { return _InstanceNo; } set { _InstanceNo = value; } }

        [CommandLineArgument(CommandLineArgumentType.Optional, Name = "S")]
        public bool ForceStoredProcedure { get { return _forceStoredProcedure; } set { _forceStoredProcedure = true; } }

        [CommandLineArgument(CommandLineArgumentType.Optional, Name = "?")]
        public bool ShowHelp { get { return _showHelp; } set { _showHelp = true; } }

        [CommandLineArgument(CommandLineArgumentType.Optional, Name = "Dev")]
        public bool Dev { get { return _dev; } set { _dev = true; } }
    }
}
