// Stand-in for OpenNETCF.Windows.Forms.Button2 of the OpenNETCF device library (Windows CE only):
// a System.Windows.Forms.Button taking its alignments as ContentAlignment2 and with a BorderStyle.
using System.Drawing;
using System.Windows.Forms;
using OpenNETCF.Drawing;

namespace OpenNETCF.Windows.Forms
{
	public class Button2 : Button
	{
		BorderStyle borderStyle = BorderStyle.Fixed3D;

		public new ContentAlignment2 TextAlign
		{
			get { return (ContentAlignment2)base.TextAlign; }
			set { base.TextAlign = (ContentAlignment)value; }
		}

		public new ContentAlignment2 ImageAlign
		{
			get { return (ContentAlignment2)base.ImageAlign; }
			set { base.ImageAlign = (ContentAlignment)value; }
		}

		// Fixed3D draws the raised button, FixedSingle a flat one with a line border, None a flat
		// one without border.
		public BorderStyle BorderStyle
		{
			get { return borderStyle; }
			set
			{
				borderStyle = value;
				FlatStyle = value == BorderStyle.Fixed3D ? FlatStyle.Standard : FlatStyle.Flat;
				FlatAppearance.BorderSize = value == BorderStyle.None ? 0 : 1;
			}
		}
	}
}
