/*
 * Exposes a named reporter to COM clients by forwarding to the Fentavan.Reporting reporter fetched
 * in the constructor. Data can be reported either as an interop Context, whose wrapped LaR context
 * is passed on, or as parallel key and value arrays.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic;

namespace Fentavan.LaRInterop
{
	[Guid("03AF28AC-9FAF-402e-BDAE-C6873285B09F")]
	public interface IReporter
	{
		[DispId(1)]
		void ReportContext(IContext context);
		[DispId(2)]
		void ReportArrays([In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)]  ref string[] keys, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)] ref object[] values);
		[DispId(3)]
		bool IsReportEnabled();
	}

	[Guid("5F73592E-EF5C-4c1b-AB72-F53DF0BF59BF"),
    ComClass("5F73592E-EF5C-4c1b-AB72-F53DF0BF59BF", "03AF28AC-9FAF-402e-BDAE-C6873285B09F"),
    ClassInterface(ClassInterfaceType.None)]
    public class Reporter : IReporter
	{
		#region "ComRegister"
		internal const string classID = "5F73592E-EF5C-4c1b-AB72-F53DF0BF59BF";
		internal const string interfaceID = "03AF28AC-9FAF-402e-BDAE-C6873285B09F";
		#endregion

		Fentavan.Reporting.IReporter log;

		/// <summary>
		/// Called from Reporting.GetReporter, which passes its own reporting instance.
		/// </summary>
		public Reporter(Fentavan.ReportingImpl.IReporting reporting, string loggerName)
		{
			log = reporting.GetReporter(loggerName);
		}

		public void ReportContext(IContext context)
		{
			log.Report(context.GetContext());
		}

		public void ReportArrays(ref string[] keys, ref object[] values)
		{
            // Uses the same pairing as Logger.GetContextFromArrays: only the shorter array's
            // length counts. For example, two keys with five values give at most two entries.
            int count = keys.Length > values.Length ? values.Length : keys.Length;
            Fentavan.LaR.IContext cont = new Fentavan.LaR.Context();

            for (int i = 0; i < count; i++)
            {
                string key = keys[i];
                object obj = values[i];
                // Pairs with a null key or a null value are left out.
                if (key != null && obj != null)
                {
                    cont.Add(key, obj);
                }
            }
            log.Report(cont);
		}

		public bool IsReportEnabled()
		{
			return log.IsReportEnabled();
		}
	}
}
