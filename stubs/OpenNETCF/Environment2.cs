// Stand-in for OpenNETCF.Environment2 of the OpenNETCF device library (Windows CE only):
// hands the machine name on to System.Environment.
namespace OpenNETCF
{
	public static class Environment2
	{
		public static string MachineName
		{
			get { return System.Environment.MachineName; }
		}
	}
}
