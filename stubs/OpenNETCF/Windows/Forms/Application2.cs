// Stand-in for OpenNETCF.Windows.Forms.Application2 of the OpenNETCF device library (Windows CE
// only): runs the main form through System.Windows.Forms.Application.
namespace OpenNETCF.Windows.Forms
{
	public static class Application2
	{
		public static void Run(System.Windows.Forms.Form mainForm)
		{
			System.Windows.Forms.Application.Run(mainForm);
		}
	}
}
