/*
 * Holds bindable row and configuration-description items plus GlobDef, a static helper set for the
 * stock database. Each GlobDef query opens the given ODBC connection if needed, reads one column
 * from the DBVersion table of the named database and turns it into a number or flag; on any
 * exception it shows a database error box and returns a fallback. GlobDef also offers lenient
 * parsing helpers, a table between upper-case database field names and localized display names
 * that InitTranslationTable must fill before CheckAndCorrectName translates anything, and loading
 * of flag brushes from a XAML resource dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiveTra.Base.UI;
using System.Globalization;
using System.Data.Odbc;
using System.Windows.Media;
using System.Windows;
using RenraTo.MakeST.UI.Properties;
using MiveTra.Base.UI.Windows;
using MessageBox = MiveTra.Base.UI.Windows.MessageBox;

namespace RenraTo.MakeST.UI.Data
{
    public class FileTableItem : global::MiveTra.Base.UI.NotifyPropertyChangedBase
    {
        private string _rowName;

        public string RowName
        {
            get
            {
                
                return _rowName;
            }
            // Raises a change notification on every assignment, even when the value is unchanged,
            // so bound views refresh.
            set
            {
                _rowName = value;
                RaisePropertyChanged(() => RowName);
            }
        }
    }

    /// <summary>
    /// Bindable item whose Label combines Number and Description for display.
    /// </summary>
    public class ConfigurationDescriptionItem : global::MiveTra.Base.UI.NotifyPropertyChangedBase 
    {
        private int _Number;

        public int Number
        {
            get { return _Number; }
            set { _Number = value; RaisePropertyChanged(() => Number); }
        }

        private string _Description;

        public string Description
        {
            get { return _Description; }

            // Label is rebuilt only here, from the current Number: Number 3 then Description
            // "Daily" gives "3 - Daily", but changing Number afterwards leaves Label as it was, so
            // set Number first.
            set
            {
                _Description = value;
                Label = string.Format(CultureInfo.InvariantCulture, "{0} - {1}", Number, _Description);
                RaisePropertyChanged(() => Description);
            }
        }

        private string _Label;

        public string Label
        {
            get { return _Label; }
            set { _Label = value; RaisePropertyChanged(() => Label); }
        }
    }

	/// <summary>
	/// Static constants and helpers; TranslationDictionary and the non-readonly static fields are
	/// process-wide mutable state.
	/// </summary>
	static class GlobDef
	{

		/// <summary>
		/// Key used in the translation table for a placeholder column, mapped to
		/// Resources.EmptyColumn.
		/// </summary>
		public const string StrEmptyColumn = "LEERESPALTE";

		// ReSharper disable InconsistentNaming
		public static readonly int AvListHeight = 15;
		public static readonly int AvHeight = 800;
		public static readonly int AvWidth = 900;
		public static readonly int PtListHeight = 25;
		public static readonly int PtHeight = 800;
		public static readonly int PtWidth = 1280;
		// ReSharper restore InconsistentNaming

		public static int AuftragFertig = 100;
		/// <summary>
		/// Comma-separated codes with no spaces, so splitting on ',' yields the codes as written.
		/// </summary>
		public static string Languages = "BUL,CHS,DAN,ENU,FIN,FRA,ELL,HEB,NLD,ITA,JPN,HRV,LIT,POL,PTG,RUS,SVE,SLK,SLV,ESP,CES,TUR";

		/// <summary>
		/// string.Format has no placeholders here, so this is the literal text; it stops after the
		/// select list with no FROM clause, and its column names match keys of the translation
		/// table.
		/// </summary>
		public static string StrSqlSelectTEMP = string.Format( CultureInfo.InvariantCulture, "SELECT [Identnummer], [Laenge], [Breite], [Dicke], [Materialcode], [AnzahlEin],[AnzahlAus], [Anzahl],[InBearbeitung],[PlattenInfo],[Gruppe],[ManGruppe],[Dekor],[MinBestand],[MaxBestand],[Umstapwahr],[Bewertung],[VakuumParam],[OberflParam],[MaserungGedreht],[Chaos],[Kosten],[KostenReal],[Typ],[Maserung],[Gewicht],[OptiMatParam],[OptiBoardParam],[OptiFunctionCode]" );

		/// <summary>
		/// Wraps the name in square brackets and doubles any closing bracket so it stays one
		/// identifier: "stock]db" becomes "[stock]]db]", and null becomes "[]".
		/// </summary>
		private static string QuoteDatabaseName(string databasename)
		{
			return "[" + (databasename ?? string.Empty).Replace("]", "]]") + "]";
		}

        /// <summary>
        /// Returns the parsed LagerDBVersion value, 0 when the text after "Version" holds no
        /// parsable number, or -1 after showing an error box when anything throws.
        /// </summary>
        public static int GetDatabaseVersion( string databasename, OdbcConnection odbcConnection )
		{
			int version = 0;
			var strVersion = string.Empty;

			OdbcCommand odbcCommand = null;

			try
			{
				// Open DB connection, if not yet connected
				if (odbcConnection.State != System.Data.ConnectionState.Open)
				{
					// An already open connection is reused; one opened here is left open on
					// return, so closing it stays with the caller.
					odbcConnection.Open();
				}

				OdbcDataReader odbcReader = null;

				string strSql = string.Format ( CultureInfo.InvariantCulture, "SELECT LagerDBVersion FROM {0}.dbo.DBVersion", QuoteDatabaseName(databasename) );

				odbcCommand = new OdbcCommand(strSql, odbcConnection);

				odbcReader = odbcCommand.ExecuteReader();

				if (odbcReader.Read())
				{
					strVersion = odbcReader.GetValue(0).ToString();
				}

				// Leave only the Version number
				var strMinor = strVersion.Substring(strVersion.IndexOf("Version", StringComparison.Ordinal) + 7);

				// Example: "LagerDB Version 5.2.1" leaves " 5.2.1" after the 7 letters of
				// "Version", and removing dots gives " 521", which int.TryParse reads as 521. If
				// "Version" is missing, IndexOf gives -1 and the cut starts at index 6; with no
				// row the string is empty, so Substring throws and the catch returns -1.
				strVersion = strMinor.Replace(".", "");

				int.TryParse(strVersion, out version);

				odbcReader.Close();
			}
			catch (Exception)
			{
				MessageBox.Show(Resources.DatabaseError, Resources.MakeStTitle, MessageBoxButton.OK);
				return -1;
			}
			finally
			{
				if (odbcCommand != null)
				{
					odbcCommand.Dispose();
				}
			}

			return version;
		}
		/// <summary>
		/// Same steps as GetDatabaseVersion but reads LagerSPVersion, with the same 0 and -1
		/// results.
		/// </summary>
		public static int GetStoredProcedureVersion( string databasename, OdbcConnection odbcConnection )
		{
			int version = 0;
			var strVersion = string.Empty;

			OdbcCommand odbcCommand = null;

			try
			{
				// Open DB connection, if not yet connected
				if (odbcConnection.State != System.Data.ConnectionState.Open)
				{
					odbcConnection.Open();
				}

				OdbcDataReader odbcReader = null;

				string strSql = string.Format( CultureInfo.InvariantCulture, "SELECT LagerSPVersion FROM {0}.dbo.DBVersion", QuoteDatabaseName(databasename) );

				odbcCommand = new OdbcCommand(strSql, odbcConnection);

				odbcReader = odbcCommand.ExecuteReader();

				if (odbcReader.Read())
				{
					strVersion = odbcReader.GetValue(0).ToString();
				}

				// Leave only the Version number
				var strMinor = strVersion.Substring(strVersion.IndexOf("Version", StringComparison.Ordinal) + 7);

				strVersion = strMinor.Replace(".", "");

				int.TryParse(strVersion, out version);

				odbcReader.Close();
			}
			catch (Exception odbcException)
			{
				odbcException.ToString();

				MessageBox.Show(Resources.DatabaseError, Resources.MakeStTitle, MessageBoxButton.OK);
				return -1;
			}
			finally
			{
				if (odbcCommand != null)
				{
					odbcCommand.Dispose();
				}
			}

			return version;
		}

		/// <summary>
		/// Returns true when InchMasse reads as "True" in any case or as "1". Anything else,
		/// including no row, gives false, and a thrown exception also gives false after the error
		/// box.
		/// </summary>
		public static bool GetInchValues(string databasename, OdbcConnection odbcConnection)
		{
			var isInch = false;

			string strVersion = string.Empty;

			OdbcCommand odbcCommand = null;

			try
			{
				// Open DB connection, if not yet connected
				if (odbcConnection.State != System.Data.ConnectionState.Open)
				{
					odbcConnection.Open();
				}

				OdbcDataReader odbcReader = null;

				string strSql = string.Format(CultureInfo.InvariantCulture, "SELECT InchMasse FROM {0}.dbo.DBVersion", QuoteDatabaseName(databasename));

				odbcCommand = new OdbcCommand(strSql, odbcConnection);

				odbcReader = odbcCommand.ExecuteReader();

				if (odbcReader.Read())
				{
					strVersion = odbcReader.GetValue(0).ToString();
				}

				// bool.TryParse accepts only true/false text, so a numeric value such as "1" needs
				// the check below; "0" fails to parse and stays false.
				bool.TryParse(strVersion, out isInch);

                if (!string.IsNullOrEmpty(strVersion))
                {
                    if (strVersion == "1")
                    {
                        isInch = true;
                    }
                }

				odbcReader.Close();
			}
			catch (Exception exception)
			{
				exception.ToString();

                MessageBox.Show(Resources.DatabaseError, Resources.MakeStTitle, MessageBoxButton.OK);
				return false;
			}
			finally
			{
				if (odbcCommand != null)
				{
					odbcCommand.Dispose();
				}
			}

			return isInch;
		}

		/// <summary>
		/// Reads PlatzNrVersion and parses the whole value with no Version-prefix stripping, so "3"
		/// gives 3 and non-numeric text gives 0; errors give -1.
		/// </summary>
		public static int GetPlaceNumberVersion(string databasename, OdbcConnection odbcConnection)
		{
			int version = 0;
			string strVersion = string.Empty;

			OdbcCommand odbcCommand = null;

			try
			{
				// Open DB connection, if not yet connected
				if (odbcConnection.State != System.Data.ConnectionState.Open)
				{
					odbcConnection.Open();
				}

				OdbcDataReader odbcReader = null;

				string strSql = string.Format(CultureInfo.InvariantCulture, "SELECT PlatzNrVersion FROM {0}.dbo.DBVersion", QuoteDatabaseName(databasename));

				odbcCommand = new OdbcCommand(strSql, odbcConnection);

				odbcReader = odbcCommand.ExecuteReader();

				if (odbcReader.Read())
				{
					strVersion = odbcReader.GetValue(0).ToString();
				}

				// Leave only the version number
				int.TryParse(strVersion, out version);

				odbcReader.Close();
			}
			catch (Exception exception)
			{
				exception.ToString();

                MessageBox.Show(Resources.DatabaseError, Resources.MakeStTitle, MessageBoxButton.OK);
				return -1;
			}
			finally
			{
				if (odbcCommand != null)
				{
					odbcCommand.Dispose();
				}
			}

			return version;
		}

		/// <summary>
		/// Lenient conversion through the value's text: unparsable text gives 0, while a null
		/// argument throws NullReferenceException on ToString.
		/// </summary>
		public static int GetInt(object s)
		{
			int theInt;

			int.TryParse(s.ToString(), out theInt);

			return theInt;
		}

		/// <summary>
		/// Parsing follows the current culture, so the same text such as "1,5" can give different
		/// numbers on different machines; failure gives 0 and null throws.
		/// </summary>
		public static double GetDouble(object s)
		{
			double theDouble;

			double.TryParse(s.ToString(), out theDouble);

			return theDouble;
		}

		/// <summary>
		/// Only "true" or "false" text in any case parses; "1" or an empty string gives false.
		/// </summary>
		public static bool GetBoolean(object s)
		{
			bool boolean;

			bool.TryParse(s.ToString(), out boolean);

			return boolean;
		}

        /// <summary>
        /// Contains the code for converting the old field names to the new ones.
        /// </summary>
		public static Dictionary<string, string> TranslationDictionary { get; set; }

        /// <summary>
        /// Checks whether the specific name is defined in the TranslationTable. 
        /// </summary>
        /// <param name="getName">Name of th column(DB-field)/value of the field that shall be translated</param>
        /// <param name="insertDatabaseName">
        /// <c>True</c> if the getName is the Databasefieldname that shall be translated into the display name.
        /// <c>False</c> if the getName is the display name that shall be translated into the Databasefieldname
        /// </param>
        /// <returns>
        /// the name of the column/value of the field 
        /// </returns>
		public static string CheckAndCorrectName(string getName, bool insertDatabaseName)
		{
			// return immediately if Translation and GetName is empty
			if (string.IsNullOrEmpty(getName) || TranslationDictionary == null)
			{
				// Also returns early when the table was never filled, so names pass through
				// untranslated before InitTranslationTable runs.
				return getName;
			}

			// Matching is case-insensitive by upper-casing both sides; the first match in
			// dictionary enumeration order wins, and the stored key or value is returned with its
			// own casing.
			var actualName = getName.ToUpperInvariant();

			var foundIt = false;

			if (insertDatabaseName)
			{
				foreach (var entry in TranslationDictionary)
				{
					// Example: "Laenge" with insertDatabaseName true matches key "LAENGE" and
					// returns Resources.Length.
					if (entry.Key.ToUpperInvariant() == actualName)
					{
						actualName = entry.Value;

						foundIt = true;
						break;
					}
				}
			}
			else
			{
				foreach (var entry in TranslationDictionary)
				{
					// Reverse direction: a localized display name is matched against the values,
					// and its upper-case key, such as "LAENGE", is returned.
					if (entry.Value.ToUpperInvariant() == actualName)
					{
						actualName = entry.Key;

						foundIt = true;
						break;
					}
				}
			}

			if (!foundIt)
			{
				// Unmatched names come back exactly as passed in, not upper-cased.
				actualName = getName;
			}

			return actualName;
		}

        /// <summary>
        /// Inits the Translation Dictionary. Contains the code for converting the old field names to the new ones.
        /// Consider that the dictionary contains the new and the culture dependance field name and both are unique
        /// in the dictionay 
        /// </summary>
        public static void InitTranslationTable()
        {
            // Reuses and clears any existing dictionary, so repeated calls rebuild it instead of
            // failing on duplicate keys from Add.
            if (TranslationDictionary == null)
            {
                TranslationDictionary = new Dictionary<string, string>();
            }

            TranslationDictionary.Clear();

            // Resource strings are read at call time, so the display names follow the resource
            // culture in effect then. Values are not checked for uniqueness; two equal display
            // names would make the reverse lookup return only the first key.
            TranslationDictionary.Add("IDENTNUMMER", Resources.Panelcode);
            TranslationDictionary.Add("LAENGE", Resources.Length);
            TranslationDictionary.Add("BREITE", Resources.Width);
            TranslationDictionary.Add("DICKE", Resources.Thickness);
            TranslationDictionary.Add("MATERIALCODE", Resources.Materialcode);
            TranslationDictionary.Add("ANZAHLEIN", Resources.CountInfeed); 
            TranslationDictionary.Add("ANZAHLAUS", Resources.CountOutfeed);
            TranslationDictionary.Add("ANZAHL", Resources.Count);
            TranslationDictionary.Add("INBEARBEITUNG", Resources.InProgress);
            TranslationDictionary.Add("PLATTENINFO", Resources.PanelInfo);
            TranslationDictionary.Add("GRUPPE", Resources.Group);
            TranslationDictionary.Add("MANGRUPPE", Resources.ManuelGroup);
            TranslationDictionary.Add("DEKOR", Resources.Decor);
            TranslationDictionary.Add("MINBESTAND", Resources.MinStock);
            TranslationDictionary.Add("MAXBESTAND", Resources.MaxStock);
            TranslationDictionary.Add("UMSTAPWAHR", Resources.Restocking);
            TranslationDictionary.Add("BEWERTUNG", Resources.Rating);
            TranslationDictionary.Add("VAKUUMPARAM", Resources.VacuumParameters);
            TranslationDictionary.Add("OBERFLPARAM", Resources.SurfaceParameters);
            TranslationDictionary.Add("MASERUNGGEDREHT", Resources.GrainRotated);
            TranslationDictionary.Add("CHAOS", Resources.StockingType);
            TranslationDictionary.Add("KOSTEN", Resources.Cost);
            TranslationDictionary.Add("KOSTENREAL", Resources.CostReal);
            TranslationDictionary.Add("TYP", Resources.Typ);
            TranslationDictionary.Add("MASERUNG", Resources.Grain);
            TranslationDictionary.Add("GEWICHT", Resources.Weight);
            TranslationDictionary.Add("OPTIMATPARAM", Resources.OptiMatParam);
            TranslationDictionary.Add("OPTIBOARDPARAM", Resources.OptiBoardParam);
            TranslationDictionary.Add("OPTIFUNCTIONCODE", Resources.OptiFunctionCode);
            TranslationDictionary.Add("ANZAHLUMSTAP", Resources.RestackingCount);
            TranslationDictionary.Add("ANZPROIDENT", Resources.PanelcodeCount);
            TranslationDictionary.Add("HUBTISCHBEWEGUNGEN", Resources.LiftingtableMovements);
            TranslationDictionary.Add(StrEmptyColumn, Resources.EmptyColumn);
        }

		/// <summary>
		/// Loads FlagImages.xaml into a new dictionary on every call and returns the brush for the
		/// key, or null when the key is absent.
		/// </summary>
		public static DrawingBrush GetDrawingBrushFromResources(ResourceKey key)
		{
            var rd = new ResourceDictionary() { Source = new Uri("pack://application:,,,/RenraTo.MakeST.UI;component/Themes/Resources/Images/FlagImages.xaml", UriKind.Absolute) };

			DrawingBrush retVal = null;

			if (rd.Contains(key))
			{
				// The cast throws InvalidCastException if the entry is not a DrawingBrush. Freeze
				// makes the brush read-only and usable from other threads, and later changes to it
				// throw.
				retVal = (DrawingBrush)rd[key];
				retVal.Freeze();
			}

			return retVal;
		}
	}
}
