using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using RenraTo.MakeST.UI.ViewModels;

namespace RenraTo.MakeST.UI.Data
{
    /// <summary>
    /// Writes the exported rows as delimited text (BDX, CSV, in/out files) or as an Excel
    /// workbook (.xls). Columns are database column names in export order; the value at the same
    /// index of a row belongs to the column, and LEERESPALTE always gives an empty field.
    /// </summary>
    public class StockFileWriter
    {
        #region Fields

        private readonly string _Separator;
        private readonly string _Limiter;
        private readonly string _LimiterNumeric;
        private readonly bool _PrintOutFieldNames;
        private readonly bool _DataformatVariant;

        #endregion

        #region Constructor

        /// <summary>
        /// An empty separator is replaced by ";"; empty limiters write the values bare.
        /// </summary>
        public StockFileWriter(string separator, string limiter, string limiterNumeric, bool printOutFieldNames, bool dataformatVariant)
        {
            _Separator = string.IsNullOrEmpty(separator) ? ";" : separator;
            _Limiter = limiter ?? string.Empty;
            _LimiterNumeric = limiterNumeric ?? string.Empty;
            _PrintOutFieldNames = printOutFieldNames;
            _DataformatVariant = dataformatVariant;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The columns of a stock file: the chosen fields (all fields of the temp table when none
        /// is chosen), then PlattenInfo for a BDX file with panel info, then the three statistics
        /// columns when statistics are added.
        /// </summary>
        public static IList<string> ExportColumns(IEnumerable<string> targetColumns, bool bdxPanelInfo, bool statistics)
        {
            var columns = new List<string>(targetColumns ?? Enumerable.Empty<string>());
            if (columns.Count == 0)
            {
                columns.AddRange(TempStatistics.Columns.Select(c => c.ToUpperInvariant()));
            }
            if (bdxPanelInfo)
            {
                columns.Add("PLATTENINFO");
            }
            if (statistics)
            {
                columns.AddRange(TempStatistics.StatisticColumns);
            }
            return columns;
        }

        /// <summary>
        /// Header line of display names.
        /// </summary>
        public string FormatHeader(IList<string> columns)
        {
            return string.Join(_Separator, columns.Select(c => _Limiter + GlobDef.CheckAndCorrectName(c, true) + _Limiter));
        }

        /// <summary>
        /// One line: text between the text limiters, numbers between the numeric limiters (with a
        /// decimal comma for the data format variant), null and LEERESPALTE empty.
        /// </summary>
        public string FormatRow(IList<string> columns, object[] row)
        {
            var fields = new string[columns.Count];
            for (int i = 0; i < columns.Count; i++)
            {
                object value = i < row.Length ? row[i] : null;
                if (string.Equals(columns[i], GlobDef.StrEmptyColumn, StringComparison.OrdinalIgnoreCase) || value == null || value is DBNull)
                {
                    fields[i] = string.Empty;
                }
                else if (IsNumber(value))
                {
                    fields[i] = _LimiterNumeric + FormatNumber(value) + _LimiterNumeric;
                }
                else
                {
                    fields[i] = _Limiter + FormatText(value) + _Limiter;
                }
            }
            return string.Join(_Separator, fields);
        }

        /// <summary>
        /// Writes a delimited text file (overwrites it).
        /// </summary>
        public void WriteText(string fileName, IList<string> columns, IEnumerable<object[]> rows)
        {
            using (var writer = new StreamWriter(fileName, false, Encoding.Default))
            {
                WriteText(writer, columns, rows);
            }
        }

        public void WriteText(TextWriter writer, IList<string> columns, IEnumerable<object[]> rows)
        {
            writer.NewLine = "\r\n";
            if (_PrintOutFieldNames)
            {
                writer.WriteLine(FormatHeader(columns));
            }
            foreach (var row in rows)
            {
                writer.WriteLine(FormatRow(columns, row));
            }
        }

        /// <summary>
        /// Writes an Excel 97-2003 workbook with one sheet "MakeST"; numbers become numeric cells,
        /// the header row holds the display names.
        /// </summary>
        public void WriteExcel(string fileName, IList<string> columns, IEnumerable<object[]> rows)
        {
            var workbook = new HSSFWorkbook();
            ISheet sheet = workbook.CreateSheet("MakeST");
            int rowIndex = 0;
            if (_PrintOutFieldNames)
            {
                IRow header = sheet.CreateRow(rowIndex++);
                for (int i = 0; i < columns.Count; i++)
                {
                    header.CreateCell(i).SetCellValue(GlobDef.CheckAndCorrectName(columns[i], true));
                }
            }
            foreach (var row in rows)
            {
                IRow excelRow = sheet.CreateRow(rowIndex++);
                for (int i = 0; i < columns.Count; i++)
                {
                    ICell cell = excelRow.CreateCell(i);
                    object value = i < row.Length ? row[i] : null;
                    if (string.Equals(columns[i], GlobDef.StrEmptyColumn, StringComparison.OrdinalIgnoreCase) || value == null || value is DBNull)
                    {
                        continue;
                    }
                    if (IsNumber(value))
                    {
                        cell.SetCellValue(Convert.ToDouble(value, CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        cell.SetCellValue(FormatText(value, false));
                    }
                }
            }
            using (var stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                workbook.Write(stream);
            }
        }

        /// <summary>
        /// The report: an Excel workbook for ".xls", otherwise CSV (";", text in quotes), both
        /// with a header row.
        /// </summary>
        public static void WriteReport(string fileName, IList<string> columns, IEnumerable<object[]> rows)
        {
            var writer = new StockFileWriter(";", "\"", string.Empty, true, false);
            if (string.Equals(System.IO.Path.GetExtension(fileName), ".xls", StringComparison.OrdinalIgnoreCase))
            {
                writer.WriteExcel(fileName, columns, rows);
            }
            else
            {
                writer.WriteText(fileName, columns, rows);
            }
        }

        private static bool IsNumber(object value)
        {
            return value is int || value is long || value is short || value is byte || value is decimal
                || value is double || value is float || value is bool;
        }

        private string FormatNumber(object value)
        {
            if (value is bool)
            {
                return (bool)value ? "1" : "0";
            }
            string text = Convert.ToString(value, CultureInfo.InvariantCulture);
            return _DataformatVariant ? text.Replace('.', ',') : text;
        }

        private string FormatText(object value, bool doubleLimiter = true)
        {
            string text = value is DateTime
                ? ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                : Convert.ToString(value, CultureInfo.InvariantCulture);
            if (doubleLimiter && _Limiter.Length > 0)
            {
                // a limiter inside the text is doubled, as in CSV
                text = text.Replace(_Limiter, _Limiter + _Limiter);
            }
            return text;
        }

        #endregion
    }

    /// <summary>
    /// The time range of the report.
    /// </summary>
    internal static class ReportTimeRange
    {
        /// <summary>
        /// Relative: the last StrReportTimeRange days (ReportTimeRangeDays) or hours up to now.
        /// Enter and Request: ReportTimeFrom..ReportTimeTo as set on the report screen.
        /// </summary>
        public static void Get(ViewDataReport report, DateTime now, out DateTime from, out DateTime to)
        {
            if (report.RelativeTimeRange)
            {
                to = now;
                from = report.ReportTimeRangeDays
                    ? now.AddDays(-report.StrReportTimeRange)
                    : now.AddHours(-report.StrReportTimeRange);
                return;
            }
            from = report.ReportTimeFrom;
            to = report.ReportTimeTo;
        }
    }
}
