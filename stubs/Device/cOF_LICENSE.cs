// Stand-in for cOF_LICENSE, the licence library's check: it always refuses the licence, and
// with showForm true says so in a message.
namespace com.bratanix
{
	public enum cOF_LICRET
	{
		OF_LIC_OK,
		OF_LIC_TOEXPIRE,
		OF_LIC_EXPIRED
	}

	public class cOF_LICENSE
	{
		public static cOF_LICRET show_form(bool showForm, int mode, string appName,
			string appVersion, object arg1, object arg2)
		{
			if (showForm)
				Master.ShowMessage(appName + " " + appVersion + ": η άδεια δεν ισχύει.");
			return cOF_LICRET.OF_LIC_EXPIRED;
		}
	}
}
