namespace MiveTra.Base.UI.Properties
{
    using System;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources
    {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("MiveTra.Base.UI.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        public static string Above
        {
            get
            {
                return ResourceManager.GetString("Above", resourceCulture);
            }
        }

        public static string Accessed
        {
            get
            {
                return ResourceManager.GetString("Accessed", resourceCulture);
            }
        }

        public static string Advanced
        {
            get
            {
                return ResourceManager.GetString("Advanced", resourceCulture);
            }
        }

        public static string AfterDate
        {
            get
            {
                return ResourceManager.GetString("AfterDate", resourceCulture);
            }
        }

        public static string AllgemeinerDatentraegerFehler
        {
            get
            {
                return ResourceManager.GetString("AllgemeinerDatentraegerFehler", resourceCulture);
            }
        }

        public static string AllRightsReserved
        {
            get
            {
                return ResourceManager.GetString("AllRightsReserved", resourceCulture);
            }
        }

        public static string Archiv
        {
            get
            {
                return ResourceManager.GetString("Archiv", resourceCulture);
            }
        }

        public static string AusgewaehlteDateienLoeschen
        {
            get
            {
                return ResourceManager.GetString("AusgewaehlteDateienLoeschen", resourceCulture);
            }
        }

        public static string Auswaehlen
        {
            get
            {
                return ResourceManager.GetString("Auswaehlen", resourceCulture);
            }
        }

        public static string Available
        {
            get
            {
                return ResourceManager.GetString("Available", resourceCulture);
            }
        }

        public static string BeforeDate
        {
            get
            {
                return ResourceManager.GetString("BeforeDate", resourceCulture);
            }
        }

        public static string Below
        {
            get
            {
                return ResourceManager.GetString("Below", resourceCulture);
            }
        }

        public static string Breite
        {
            get
            {
                return ResourceManager.GetString("Breite", resourceCulture);
            }
        }

        public static string Bytes
        {
            get
            {
                return ResourceManager.GetString("Bytes", resourceCulture);
            }
        }

        public static string Cancel
        {
            get
            {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }

        public static string Close
        {
            get
            {
                return ResourceManager.GetString("Close", resourceCulture);
            }
        }

        public static string Colors
        {
            get
            {
                return ResourceManager.GetString("Colors", resourceCulture);
            }
        }

        public static string ColumnName
        {
            get
            {
                return ResourceManager.GetString("ColumnName", resourceCulture);
            }
        }

        public static string columns
        {
            get
            {
                return ResourceManager.GetString("columns", resourceCulture);
            }
        }

        public static string Copy
        {
            get
            {
                return ResourceManager.GetString("Copy", resourceCulture);
            }
        }

        public static string CopyToClipboard
        {
            get
            {
                return ResourceManager.GetString("CopyToClipboard", resourceCulture);
            }
        }

        public static string Created
        {
            get
            {
                return ResourceManager.GetString("Created", resourceCulture);
            }
        }

        public static string Cut
        {
            get
            {
                return ResourceManager.GetString("Cut", resourceCulture);
            }
        }

        public static string Datei
        {
            get
            {
                return ResourceManager.GetString("Datei", resourceCulture);
            }
        }

        public static string Dateien
        {
            get
            {
                return ResourceManager.GetString("Dateien", resourceCulture);
            }
        }

        public static string DateienOeffnen
        {
            get
            {
                return ResourceManager.GetString("DateienOeffnen", resourceCulture);
            }
        }

        public static string DateiExistiertBereits
        {
            get
            {
                return ResourceManager.GetString("DateiExistiertBereits", resourceCulture);
            }
        }

        public static string DateiExistiertNicht
        {
            get
            {
                return ResourceManager.GetString("DateiExistiertNicht", resourceCulture);
            }
        }

        public static string Dateigroesse
        {
            get
            {
                return ResourceManager.GetString("Dateigroesse", resourceCulture);
            }
        }

        public static string Dateiname
        {
            get
            {
                return ResourceManager.GetString("Dateiname", resourceCulture);
            }
        }

        public static string DateiNichtGefunden
        {
            get
            {
                return ResourceManager.GetString("DateiNichtGefunden", resourceCulture);
            }
        }

        public static string DateiOeffnen
        {
            get
            {
                return ResourceManager.GetString("DateiOeffnen", resourceCulture);
            }
        }

        public static string DateiSpeichern
        {
            get
            {
                return ResourceManager.GetString("DateiSpeichern", resourceCulture);
            }
        }

        public static string Dateityp
        {
            get
            {
                return ResourceManager.GetString("Dateityp", resourceCulture);
            }
        }

        public static string Datum
        {
            get
            {
                return ResourceManager.GetString("Datum", resourceCulture);
            }
        }

        public static string Delete
        {
            get
            {
                return ResourceManager.GetString("Delete", resourceCulture);
            }
        }

        public static string Edit
        {
            get
            {
                return ResourceManager.GetString("Edit", resourceCulture);
            }
        }

        public static string EditInDialog
        {
            get
            {
                return ResourceManager.GetString("EditInDialog", resourceCulture);
            }
        }

        public static string Eigenschaften
        {
            get
            {
                return ResourceManager.GetString("Eigenschaften", resourceCulture);
            }
        }

        public static string ErrorTitle
        {
            get
            {
                return ResourceManager.GetString("ErrorTitle", resourceCulture);
            }
        }

        public static string FatalError
        {
            get
            {
                return ResourceManager.GetString("FatalError", resourceCulture);
            }
        }

        public static string Fehler
        {
            get
            {
                return ResourceManager.GetString("Fehler", resourceCulture);
            }
        }

        public static string Filter
        {
            get
            {
                return ResourceManager.GetString("Filter", resourceCulture);
            }
        }

        public static string Forward
        {
            get
            {
                return ResourceManager.GetString("Forward", resourceCulture);
            }
        }

        public static string FoundElementOf
        {
            get
            {
                return ResourceManager.GetString("FoundElementOf", resourceCulture);
            }
        }

        public static string FractInch
        {
            get
            {
                return ResourceManager.GetString("FractInch", resourceCulture);
            }
        }

        public static string Freezeable
        {
            get
            {
                return ResourceManager.GetString("Freezeable", resourceCulture);
            }
        }

        public static string GrossKleinschreibung
        {
            get
            {
                return ResourceManager.GetString("GrossKleinschreibung", resourceCulture);
            }
        }

        public static string Group
        {
            get
            {
                return ResourceManager.GetString("Group", resourceCulture);
            }
        }

        public static string HierDrueckenEndHelpMode
        {
            get
            {
                return ResourceManager.GetString("HierDrueckenEndHelpMode", resourceCulture);
            }
        }

        public static string HilfeModusBeenden
        {
            get
            {
                return ResourceManager.GetString("HilfeModusBeenden", resourceCulture);
            }
        }

        public static string HintGreaterEqual
        {
            get
            {
                return ResourceManager.GetString("HintGreaterEqual", resourceCulture);
            }
        }

        public static string HintMinMax
        {
            get
            {
                return ResourceManager.GetString("HintMinMax", resourceCulture);
            }
        }

        public static string HintSmallerEqual
        {
            get
            {
                return ResourceManager.GetString("HintSmallerEqual", resourceCulture);
            }
        }

        public static string Inch
        {
            get
            {
                return ResourceManager.GetString("Inch", resourceCulture);
            }
        }

        public static string Info
        {
            get
            {
                return ResourceManager.GetString("Info", resourceCulture);
            }
        }

        public static string Instance
        {
            get
            {
                return ResourceManager.GetString("Instance", resourceCulture);
            }
        }

        public static string InvalidInput
        {
            get
            {
                return ResourceManager.GetString("InvalidInput", resourceCulture);
            }
        }

        public static string KeineDateiAusgewaehlt
        {
            get
            {
                return ResourceManager.GetString("KeineDateiAusgewaehlt", resourceCulture);
            }
        }

        public static string keyword
        {
            get
            {
                return ResourceManager.GetString("keyword", resourceCulture);
            }
        }

        public static string LicenseHints
        {
            get
            {
                return ResourceManager.GetString("LicenseHints", resourceCulture);
            }
        }

        public static string Loeschen
        {
            get
            {
                return ResourceManager.GetString("Loeschen", resourceCulture);
            }
        }

        public static string Machine
        {
            get
            {
                return ResourceManager.GetString("Machine", resourceCulture);
            }
        }

        public static string MaxValue
        {
            get
            {
                return ResourceManager.GetString("MaxValue", resourceCulture);
            }
        }

        public static string Message
        {
            get
            {
                return ResourceManager.GetString("Message", resourceCulture);
            }
        }

        public static string Metric
        {
            get
            {
                return ResourceManager.GetString("Metric", resourceCulture);
            }
        }

        public static string MindestensEineDateiAuswaehlen
        {
            get
            {
                return ResourceManager.GetString("MindestensEineDateiAuswaehlen", resourceCulture);
            }
        }

        public static string MinValue
        {
            get
            {
                return ResourceManager.GetString("MinValue", resourceCulture);
            }
        }

        public static string Modified
        {
            get
            {
                return ResourceManager.GetString("Modified", resourceCulture);
            }
        }

        public static string MoechtenSieErsetzen
        {
            get
            {
                return ResourceManager.GetString("MoechtenSieErsetzen", resourceCulture);
            }
        }

        public static string Name
        {
            get
            {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }

        public static string NeuerOrdner
        {
            get
            {
                return ResourceManager.GetString("NeuerOrdner", resourceCulture);
            }
        }

        public static string New
        {
            get
            {
                return ResourceManager.GetString("New", resourceCulture);
            }
        }

        public static string No
        {
            get
            {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }

        public static string NoMessageText
        {
            get
            {
                return ResourceManager.GetString("NoMessageText", resourceCulture);
            }
        }

        public static string NormalView
        {
            get
            {
                return ResourceManager.GetString("NormalView", resourceCulture);
            }
        }

        public static string Oeffnen
        {
            get
            {
                return ResourceManager.GetString("Oeffnen", resourceCulture);
            }
        }

        public static string OK
        {
            get
            {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }

        public static string OperationFehlgeschlagen
        {
            get
            {
                return ResourceManager.GetString("OperationFehlgeschlagen", resourceCulture);
            }
        }

        public static string Ort
        {
            get
            {
                return ResourceManager.GetString("Ort", resourceCulture);
            }
        }

        public static string OverviewView
        {
            get
            {
                return ResourceManager.GetString("OverviewView", resourceCulture);
            }
        }

        public static string Parameter
        {
            get
            {
                return ResourceManager.GetString("Parameter", resourceCulture);
            }
        }

        public static string Paste
        {
            get
            {
                return ResourceManager.GetString("Paste", resourceCulture);
            }
        }

        public static string Previous
        {
            get
            {
                return ResourceManager.GetString("Previous", resourceCulture);
            }
        }

        public static string Schreibgeschuetzt
        {
            get
            {
                return ResourceManager.GetString("Schreibgeschuetzt", resourceCulture);
            }
        }

        public static string Search
        {
            get
            {
                return ResourceManager.GetString("Search", resourceCulture);
            }
        }

        public static string Sichtbar
        {
            get
            {
                return ResourceManager.GetString("Sichtbar", resourceCulture);
            }
        }

        public static string SindSieSicher
        {
            get
            {
                return ResourceManager.GetString("SindSieSicher", resourceCulture);
            }
        }

        public static string Speichern
        {
            get
            {
                return ResourceManager.GetString("Speichern", resourceCulture);
            }
        }

        public static string Standard
        {
            get
            {
                return ResourceManager.GetString("Standard", resourceCulture);
            }
        }

        public static string System
        {
            get
            {
                return ResourceManager.GetString("System", resourceCulture);
            }
        }

        public static string SystemComponents
        {
            get
            {
                return ResourceManager.GetString("SystemComponents", resourceCulture);
            }
        }

        public static string TableParameter
        {
            get
            {
                return ResourceManager.GetString("TableParameter", resourceCulture);
            }
        }

        public static string TextEnthaelt
        {
            get
            {
                return ResourceManager.GetString("TextEnthaelt", resourceCulture);
            }
        }

        public static string Type
        {
            get
            {
                return ResourceManager.GetString("Type", resourceCulture);
            }
        }

        public static string Uebernehmen
        {
            get
            {
                return ResourceManager.GetString("Uebernehmen", resourceCulture);
            }
        }

        public static string Umbenennen
        {
            get
            {
                return ResourceManager.GetString("Umbenennen", resourceCulture);
            }
        }

        public static string UnitSystem
        {
            get
            {
                return ResourceManager.GetString("UnitSystem", resourceCulture);
            }
        }

        public static string Unterverzeichnis
        {
            get
            {
                return ResourceManager.GetString("Unterverzeichnis", resourceCulture);
            }
        }

        public static string UnvisibleColumns
        {
            get
            {
                return ResourceManager.GetString("UnvisibleColumns", resourceCulture);
            }
        }

        public static string UserAcknowledge
        {
            get
            {
                return ResourceManager.GetString("UserAcknowledge", resourceCulture);
            }
        }

        public static string Version
        {
            get
            {
                return ResourceManager.GetString("Version", resourceCulture);
            }
        }

        public static string Versteckt
        {
            get
            {
                return ResourceManager.GetString("Versteckt", resourceCulture);
            }
        }

        public static string VerticalView
        {
            get
            {
                return ResourceManager.GetString("VerticalView", resourceCulture);
            }
        }

        public static string Verzeichnis
        {
            get
            {
                return ResourceManager.GetString("Verzeichnis", resourceCulture);
            }
        }

        public static string VerzeichnisAuswaehlen
        {
            get
            {
                return ResourceManager.GetString("VerzeichnisAuswaehlen", resourceCulture);
            }
        }

        public static string VerzeichnisErstellen
        {
            get
            {
                return ResourceManager.GetString("VerzeichnisErstellen", resourceCulture);
            }
        }

        public static string VerzeichnisExistiert
        {
            get
            {
                return ResourceManager.GetString("VerzeichnisExistiert", resourceCulture);
            }
        }

        public static string VerzeichnisExistiertNicht
        {
            get
            {
                return ResourceManager.GetString("VerzeichnisExistiertNicht", resourceCulture);
            }
        }

        public static string VerzeichnisNichtLeer
        {
            get
            {
                return ResourceManager.GetString("VerzeichnisNichtLeer", resourceCulture);
            }
        }

        public static string View
        {
            get
            {
                return ResourceManager.GetString("View", resourceCulture);
            }
        }

        public static string Visible
        {
            get
            {
                return ResourceManager.GetString("Visible", resourceCulture);
            }
        }

        public static string VisibleColumns
        {
            get
            {
                return ResourceManager.GetString("VisibleColumns", resourceCulture);
            }
        }

        public static string Vorschau
        {
            get
            {
                return ResourceManager.GetString("Vorschau", resourceCulture);
            }
        }

        public static string Width
        {
            get
            {
                return ResourceManager.GetString("Width", resourceCulture);
            }
        }

        public static string Yes
        {
            get
            {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }

        public static string ZugriffsrechtePruefen
        {
            get
            {
                return ResourceManager.GetString("ZugriffsrechtePruefen", resourceCulture);
            }
        }
    }
}
