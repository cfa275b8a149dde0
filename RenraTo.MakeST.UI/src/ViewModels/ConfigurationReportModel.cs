using System;
using System.Linq;
using RenraTo.MakeST.UI.Configuration;
using MiveTra.Base.UI.Windows;
using RenraTo.MakeST.UI.Data;
using System.Globalization;

namespace RenraTo.MakeST.UI.ViewModels
{
	/// <summary>
	/// provide and store configuration values for reports
	/// </summary>
	internal class ConfigurationReportModel : ModelBase
	{
		/// <summary>
		/// Kept beside the base constructor argument; the shown code reads MainModel through the
		/// base, never this field.
		/// </summary>
		private readonly MainModel _mainModel;

		/// <summary>
		/// The model starts with defaults (relative range on, range value 1, both times at creation
		/// time) until SetConfig is called.
		/// </summary>
		public ConfigurationReportModel(MainModel mainModel, IDialogManager dialogManager, Config config)
			: base(mainModel, dialogManager, config)
		{
			_mainModel = mainModel;
		}

		#region data

		private bool _enterTimeRange;
		/// <summary>
		/// true if the user enters a explicite time range
		/// </summary>
		public bool EnterTimeRange
		{
			get { return _enterTimeRange; }
			set
			{
				_enterTimeRange = value;
				RaisePropertyChanged(() => EnterTimeRange);
			}
		}

		/// <summary>
		/// Defaults to true so that a fresh model without loaded config uses a relative range; the
		/// other two range modes start false.
		/// </summary>
		private bool _relativeTimeRange = true;
		/// <summary>
		/// true if the user used a relative time range
		/// </summary>
		public bool RelativeTimeRange
		{
			get { return _relativeTimeRange; }
			set
			{
				_relativeTimeRange = value;
				RaisePropertyChanged(() => RelativeTimeRange);
			}
		}

		private bool _requestTimeRange;
		/// <summary>
		/// true if the user should opening a dialog box for entering the time range
		/// </summary>
		public bool RequestTimeRange
		{
			get { return _requestTimeRange; }
			set
			{
				_requestTimeRange = value;
				RaisePropertyChanged(() => RequestTimeRange);
			}
		}

		private bool _reportChaoticParts;
		/// <summary>
		/// true if the report should contain chaotic parts in the requested time range
		/// </summary>
		public bool ReportChaoticParts
		{
			get { return _reportChaoticParts; }
			set
			{
				_reportChaoticParts = value;
				RaisePropertyChanged(() => ReportChaoticParts);
			}
		}

		private bool _reportTypeParts;
		/// <summary>
		/// true if the report should contain type parts in the requested time range
		/// </summary>
		public bool ReportTypeParts
		{
			get { return _reportTypeParts; }
			set
			{
				_reportTypeParts = value;
				RaisePropertyChanged(() => ReportTypeParts);
			}
		}

		private bool _reportOffcuts;
		/// <summary>
		/// true if the report should contain offcuts in the requested time range
		/// </summary>
		public bool ReportOffcuts
		{
			get { return _reportOffcuts; }
			set
			{
				_reportOffcuts = value;
				RaisePropertyChanged(() => ReportOffcuts);
			}
		}

		private bool _noReportFromInfeedToOutfeed;
		/// <summary>
		/// true if the report should contain parts which exist in the areas magazines, inside the PTS and outfeed.
		/// This is in accordance with the panel list in the report header.
		/// </summary>
		public bool NoReportFromInfeedToOutfeed
		{
			get { return _noReportFromInfeedToOutfeed; }
			set
			{
				_noReportFromInfeedToOutfeed = value;
				RaisePropertyChanged(() => NoReportFromInfeedToOutfeed);
			}
		}

		/// <summary>
		/// Despite the prefix this is an int, not a string; it counts hours or days depending on
		/// ReportTimeRangeHours and ReportTimeRangeDays.
		/// </summary>
		private int _strReportTimeRange = 1;
		/// <summary>
		/// time range in days or hours
		/// </summary>
		public int StrReportTimeRange
		{
			get { return _strReportTimeRange; }
			set
			{
				_strReportTimeRange = value;
				RaisePropertyChanged(() => StrReportTimeRange);
			}
		}

		/// <summary>
		/// Hours and days are two independent flags; nothing here forces exactly one of them to be
		/// true.
		/// </summary>
		private bool _reportTimeRangeHours;
		/// <summary>
		/// true if StrRange is in hours
		/// </summary>
		public bool ReportTimeRangeHours
		{
			get { return _reportTimeRangeHours; }
			set
			{
				_reportTimeRangeHours = value;
				RaisePropertyChanged(() => ReportTimeRangeHours);
			}
		}

		private bool _reportTimeRangeDays;
		/// <summary>
		/// true if StrRange is in days
		/// </summary>
		public bool ReportTimeRangeDays
		{
			get { return _reportTimeRangeDays; }
			set
			{
				_reportTimeRangeDays = value;
				RaisePropertyChanged(() => ReportTimeRangeDays);
			}
		}

		/// <summary>
		/// Initialised from DateTime.Now once per instance, so an unsaved model carries the time it
		/// was created, not the time the report runs.
		/// </summary>
		private DateTime _reportTimeFrom = DateTime.Now;
		/// <summary>
		/// time value time from define if relative time range = false
		/// </summary>
		public DateTime ReportTimeFrom
		{
			get { return _reportTimeFrom; }
			set
			{
				_reportTimeFrom = value;
				RaisePropertyChanged(() => ReportTimeFrom);
			}
		}

		private DateTime _reportTimeTo = DateTime.Now;
		/// <summary>
		/// time value for the time to
		/// </summary>
		public DateTime ReportTimeTo
		{
			get { return _reportTimeTo; }
			set
			{
				_reportTimeTo = value;
				RaisePropertyChanged(() => ReportTimeTo);
			}
		}

		private bool _groupPanelcodesInReport;
		/// <summary>
		/// true if the report should contain grouped panel codes
		/// </summary>
		public bool GroupPanelcodesInReport
		{
			get { return _groupPanelcodesInReport; }
			set
			{
				_groupPanelcodesInReport = value;
				RaisePropertyChanged(() => GroupPanelcodesInReport);
			}
		}

		private string _description = string.Empty;

		/// <summary>
		/// number and name of the configuration
		/// </summary>
		public string Description
		{
			get { return _description; }
			set
			{
				_description = value;
				RaisePropertyChanged(() => Description);
			}
		}

		#endregion

		/// <summary>
		/// load configuration values into tis class
		/// </summary>
		/// <param name="report"></param>
		public void SetConfig(ViewDataReport report)
		{
			// Invariant culture keeps the "number - name" text independent of the selected UI
			// language, e.g. "3 - Night shift".
			Description = string.Format(CultureInfo.InvariantCulture, "{0} - {1}",
				MainModel.ConfigNumber, MainModel.ConfigName);

			// Each assignment raises PropertyChanged, so bound controls refresh one property at a
			// time; no cross-checks between the range flags happen here.
			EnterTimeRange = report.EnterTimeRange;
			RelativeTimeRange = report.RelativeTimeRange;
			RequestTimeRange = report.RequestTimeRange;

			ReportChaoticParts = report.ReportChaoticParts;
			ReportTypeParts = report.ReportTypeParts;
			ReportOffcuts = report.ReportOffcuts;
			NoReportFromInfeedToOutfeed = report.NoReportFromInfeedToOutfeed;

			StrReportTimeRange = report.StrReportTimeRange;
			ReportTimeRangeHours = report.ReportTimeRangeHours;
			ReportTimeRangeDays = report.ReportTimeRangeDays;

			GroupPanelcodesInReport = report.GroupPanelcodesInReport;

			// Absolute times are copied last; they are kept even when a relative or prompted range
			// is active.
			ReportTimeFrom = report.ReportTimeFrom;
			ReportTimeTo = report.ReportTimeTo;
		}

		/// <summary>
		/// provide the report configuration data
		/// </summary>
		/// <returns></returns>
		public ViewDataReport GetConfig()
		{
			// Builds a new object on every call, so the caller gets a snapshot that later edits on
			// this model do not change.
			return new ViewDataReport
									 {
										 EnterTimeRange = EnterTimeRange,
										 RelativeTimeRange = RelativeTimeRange,
										 RequestTimeRange = RequestTimeRange,

										 ReportChaoticParts = ReportChaoticParts,
										 ReportTypeParts = ReportTypeParts,
										 ReportOffcuts = ReportOffcuts,
										 NoReportFromInfeedToOutfeed = NoReportFromInfeedToOutfeed,

										 StrReportTimeRange = StrReportTimeRange,
										 ReportTimeRangeHours = ReportTimeRangeHours,
										 ReportTimeRangeDays = ReportTimeRangeDays,

										 GroupPanelcodesInReport = GroupPanelcodesInReport,

										 ReportTimeFrom = ReportTimeFrom,
										 ReportTimeTo = ReportTimeTo,
									 };
		}
	}
}
