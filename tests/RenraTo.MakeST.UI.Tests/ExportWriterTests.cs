/*
 * Tests StockFileWriter's delimited text and Excel output, its export column list and report
 * routing, along with MainModel.GetRows and ReportTimeRange.Get. Column keys such as IDENTNUMMER
 * are written as translated header names, so the constructor loads the translation table before
 * each test. Excel files are read back with NPOI's HSSFWorkbook to check cell types and values.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;

using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using RenraTo.MakeST.UI.Data;
using RenraTo.MakeST.UI.ViewModels;
using Xunit;

namespace RenraTo.MakeST.UI.Tests
{
    /// <summary>
    /// The export writers given rows, and the report time range.
    /// </summary>
    public class ExportWriterTests
    {
        /// <summary>
        /// LEERESPALTE is an always-empty column: the x given for it never reaches the output.
        /// </summary>
        private static readonly string[] _Columns = { "IDENTNUMMER", "LEERESPALTE", "DICKE", "ANZAHL" };
        /// <summary>
        /// The second row holds the awkward cases: a semicolon inside text, null, DBNull and a
        /// bool.
        /// </summary>
        private static readonly object[][] _Rows =
        {
            new object[] { "P1", "x", 19.5, 3 },
            new object[] { "P;2", null, DBNull.Value, true },
        };

        public ExportWriterTests()
        {
            GlobDef.InitTranslationTable();
        }

        [Fact]
        public void DelimitedText_AppliesSeparatorLimitersHeaderAndEmptyColumn()
        {
            // The arguments are separator, text limiter, number limiter and two flags; with the
            // first flag true, a header of translated names is written. Numbers get the number
            // limiter, null and DBNull become empty fields, and true is written as 1.
            var writer = new StockFileWriter(",", "\"", "'", true, false);
            var text = new StringWriter();

            writer.WriteText(text, _Columns, _Rows);

            Assert.Equal(
                "\"Panelcode\",\"Empty column\",\"Thickness\",\"Count\"\r\n" +
                "\"P1\",,'19.5','3'\r\n" +
                "\"P;2\",,,'1'\r\n", text.ToString());
        }

        [Fact]
        public void DelimitedText_VariantAndDefaults()
        {
            // With null separator and limiters and the last flag set, the row uses ; between
            // fields, no limiters, and a decimal comma for 19.5.
            var writer = new StockFileWriter(null, null, null, false, true);

            Assert.Equal("P1;;19,5;3", writer.FormatRow(_Columns, _Rows[0]));
            // A quote inside a value is doubled within the quoted field.
            Assert.Equal("\"a\"\"b\"", new StockFileWriter(";", "\"", "", false, false).FormatRow(new[] { "DEKOR" }, new object[] { "a\"b" }));
        }

        [Fact]
        public void Excel_ReadsBackWithNpoi()
        {
            string file = System.IO.Path.Combine(TestEnvironment.Root, "stock.xls");
            // Excel output keeps cell types: header text in row 0, a blank cell for the empty
            // column, 19.5 as a number and true as 1.0. LastRowNum 2 means a header plus two rows.
            new StockFileWriter(";", "\"", "", true, false).WriteExcel(file, _Columns, _Rows);

            using (var stream = File.OpenRead(file))
            {
                ISheet sheet = new HSSFWorkbook(stream).GetSheetAt(0);
                Assert.Equal("Panelcode", sheet.GetRow(0).GetCell(0).StringCellValue);
                Assert.Equal("P1", sheet.GetRow(1).GetCell(0).StringCellValue);
                Assert.Equal(CellType.Blank, sheet.GetRow(1).GetCell(1).CellType);
                Assert.Equal(19.5, sheet.GetRow(1).GetCell(2).NumericCellValue);
                Assert.Equal(1.0, sheet.GetRow(2).GetCell(3).NumericCellValue);
                Assert.Equal(2, sheet.LastRowNum);
            }
        }

        [Fact]
        public void Report_FormatFollowsTheExtension()
        {
            string csv = System.IO.Path.Combine(TestEnvironment.Root, "report.csv");
            string xls = System.IO.Path.Combine(TestEnvironment.Root, "report.xls");
            var columns = new[] { "Zeit", "IDENTNUMMER", "ANZAHL" };
            var rows = new[] { new object[] { new DateTime(2024, 5, 6, 7, 8, 9), "P1", 2 } };

            // WriteReport picks CSV or Excel from the file extension. The CSV uses ; and quoted
            // text, writes the time as year-month-day with 24-hour time, and leaves the count
            // unquoted.
            StockFileWriter.WriteReport(csv, columns, rows);
            StockFileWriter.WriteReport(xls, columns, rows);

            Assert.Equal(new[] { "\"Zeit\";\"Panelcode\";\"Count\"", "\"2024-05-06 07:08:09\";\"P1\";2" }, File.ReadAllLines(csv));
            using (var stream = File.OpenRead(xls))
            {
                Assert.Equal("P1", new HSSFWorkbook(stream).GetSheetAt(0).GetRow(1).GetCell(1).StringCellValue);
            }
        }

        [Fact]
        public void Excel_TextLimiterInACellIsNotDoubled()
        {
            string xls = System.IO.Path.Combine(TestEnvironment.Root, "limiter.xls");
            // In Excel the quote stays a single character, unlike the doubling in delimited text.
            StockFileWriter.WriteReport(xls, new[] { "IDENTNUMMER" }, new[] { new object[] { "P\"2" } });

            using (var stream = File.OpenRead(xls))
            {
                Assert.Equal("P\"2", new HSSFWorkbook(stream).GetSheetAt(0).GetRow(1).GetCell(0).StringCellValue);
            }
        }

        [Fact]
        public void ExportColumns_AndRowsFromTheTempTable()
        {
            // With both flags true, ExportColumns appends PLATTENINFO, ANZAHLUMSTAP, ANZPROIDENT
            // and HUBTISCHBEWEGUNGEN after the selection. An empty selection with both flags false
            // yields 29 columns.
            Assert.Equal(new[] { "DICKE", "PLATTENINFO", "ANZAHLUMSTAP", "ANZPROIDENT", "HUBTISCHBEWEGUNGEN" },
                StockFileWriter.ExportColumns(new[] { "DICKE" }, true, true).ToArray());
            Assert.Equal(29, StockFileWriter.ExportColumns(new string[0], false, false).Count);

            var table = new DataTable();
            table.Columns.Add("Identnummer", typeof(string));
            table.Columns.Add("AnzahlEin", typeof(int));
            table.Rows.Add("P1", 0);
            table.Rows.Add("P2", 4);
            var columns = new[] { "IDENTNUMMER", "LEERESPALTE", "ANZPROIDENT" };

            // GetRows matches IDENTNUMMER to the Identnummer column despite the different case. It
            // gives null for LEERESPALTE and for ANZPROIDENT, which the table lacks, and the
            // filter drops P1 with AnzahlEin 0.
            var rows = MainModel.GetRows(table.Select("AnzahlEin > 0"), columns).ToList();

            Assert.Single(rows);
            Assert.Equal(new object[] { "P2", null, null }, rows[0]);
        }

        [Fact]
        public void ReportTimeRange_RelativeOrEntered()
        {
            var now = new DateTime(2024, 1, 10, 12, 0, 0);
            DateTime from;
            DateTime to;
            var report = new ViewDataReport
            {
                RelativeTimeRange = true, StrReportTimeRange = 6, ReportTimeRangeHours = true,
                ReportTimeFrom = new DateTime(2023, 1, 1), ReportTimeTo = new DateTime(2023, 2, 1)
            };

            // Relative range in hours: from is now minus 6 hours, to is now, and the entered dates
            // are ignored.
            ReportTimeRange.Get(report, now, out from, out to);
            Assert.Equal(new DateTime(2024, 1, 10, 6, 0, 0), from);
            Assert.Equal(now, to);

            report.ReportTimeRangeHours = false;
            report.ReportTimeRangeDays = true;
            // Switching to days subtracts 6 days instead, keeping the time of day.
            ReportTimeRange.Get(report, now, out from, out to);
            Assert.Equal(new DateTime(2024, 1, 4, 12, 0, 0), from);

            report.RelativeTimeRange = false;
            report.EnterTimeRange = true;
            // With EnterTimeRange, the entered from and to are returned unchanged.
            ReportTimeRange.Get(report, now, out from, out to);
            Assert.Equal(new DateTime(2023, 1, 1), from);
            Assert.Equal(new DateTime(2023, 2, 1), to);
        }
    }
}
