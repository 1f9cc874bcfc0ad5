// Stand-in for Octodiff.Diagnostics.IProgressReporter / NullProgressReporter (Octodiff library): progress that goes nowhere.
namespace Octodiff.Diagnostics
{
	public interface IProgressReporter
	{
		void ReportProgress(string operation, long currentPosition, long total);
	}

	public class NullProgressReporter : IProgressReporter
	{
		public void ReportProgress(string operation, long currentPosition, long total)
		{
		}
	}
}
