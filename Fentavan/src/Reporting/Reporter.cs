/*
 * Contract for named reporters that emit IContext data, with a check for whether reporting is
 * enabled.
 */
using Fentavan.LaR;

namespace Fentavan.Reporting
{
	public delegate void ConfigFileChangedEventHandler();

	public interface IReporter
	{
		void Report(IContext context);
		bool IsReportEnabled();
		string GetName();

	}
}
