/*
 * Wraps a Fentavan.LaR context in a COM-visible key/value collection: each call forwards to the
 * wrapped context created in the constructor. GetContext hands that same instance to Logger and
 * Reporter, which log or report it. DateTime values earlier than the logging definitions'
 * reference date are moved forward two days before they are stored.
 */
using System;
using System.Runtime.InteropServices;
using Fentavan.LaR;
using Microsoft.VisualBasic;


namespace Fentavan.LaRInterop
{
	[Guid("7B930113-5DEE-4493-A92E-27A0293CC3FD")]
	public interface IContext
	{
		[DispId(1)]
		void Add(string key, object value);

		[DispId(2)]
		void Remove(string key);

		[DispId(3)]
		void Clear();

		[DispId(4)]
		string[] GetKeys();

		[ComVisible(false)]
		Fentavan.LaR.IContext GetContext();

		[DispId(5)]
		void AddDateTimeWithMilliSeconds(string key, DateTime date, int milliseconds);
	}


	[Guid("2ABB79FA-5399-47a0-8C01-EA02A9443EE3"),
    ComClass("2ABB79FA-5399-47a0-8C01-EA02A9443EE3", "7B930113-5DEE-4493-A92E-27A0293CC3FD"),
    ClassInterface(ClassInterfaceType.None)]
	public class Context : IContext
	{
		#region "ComRegister"
		internal const string classID = "2ABB79FA-5399-47a0-8C01-EA02A9443EE3";
		internal const string interfaceID = "7B930113-5DEE-4493-A92E-27A0293CC3FD";
		#endregion

		/// <summary>
		/// Created once per instance and never replaced, so GetContext returns the object that Add,
		/// Remove and Clear have changed.
		/// </summary>
		Fentavan.LaR.IContext cont;

		public Context()
		{
			cont = new Fentavan.LaR.Context();
		}

		public void Add(string key, object value)
		{
		    // Only boxed DateTime values are adjusted. For example, a date one day before the
		    // reference date is stored one day after it, while later dates pass through unchanged.
		    if (value is DateTime)
		    {
		        DateTime tmp = (DateTime)value;
                if (tmp < log4net.Interfaces.FentavanLoggingDefinitions.Instance.RefDateForDuration)
                {
                    tmp = tmp.AddDays(2);
                    cont.Add(key, tmp);
                    return;
                }
		    }
			cont.Add(key, value);
		}

		public void Remove(string key)
		{
			cont.Remove(key);
		}

		public void Clear()
		{
			cont.Clear();
		}

		public string[] GetKeys()
		{
			return cont.GetKeys();
		}

		[ComVisible(false)]
		public Fentavan.LaR.IContext GetContext()
		{
			return cont;
		}

	    public void AddDateTimeWithMilliSeconds(string key, DateTime date, int milliseconds)
	    {
            // The shift is applied before the milliseconds are added, so the comparison uses the
            // caller's whole date.
            if (date < log4net.Interfaces.FentavanLoggingDefinitions.Instance.RefDateForDuration)
            {
                date = date.AddDays(2);
            }
	        date = date.AddMilliseconds(milliseconds);
	        cont.Add(key, date);
	    }
	}
}
