// Stand-in for OpenNETCF.Windows.Forms.GroupBox of the OpenNETCF device library (Windows CE
// only): the System.Windows.Forms group box frame.
namespace OpenNETCF.Windows.Forms
{
	public class GroupBox : System.Windows.Forms.GroupBox
	{
	}
}
