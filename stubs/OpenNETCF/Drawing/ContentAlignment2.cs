// Stand-in for OpenNETCF.Drawing.ContentAlignment2 of the OpenNETCF device library (Windows CE
// only): the alignments the forms use, with the values of System.Drawing.ContentAlignment.
namespace OpenNETCF.Drawing
{
	public enum ContentAlignment2
	{
		TopCenter = System.Drawing.ContentAlignment.TopCenter,
		MiddleLeft = System.Drawing.ContentAlignment.MiddleLeft,
		MiddleCenter = System.Drawing.ContentAlignment.MiddleCenter
	}
}
