// Stand-in for OpenNETCF.Windows.Forms.BatteryLife of the OpenNETCF device library (Windows CE
// only): a bar showing the battery charge, read from /sys/class/power_supply/*/capacity; full
// where the machine has no battery there.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace OpenNETCF.Windows.Forms
{
	public class BatteryLife : Control
	{
		Color percentageBarColor = Color.Green;
		Timer timer = new Timer();

		public BatteryLife()
		{
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.DoubleBuffer, true);
			timer.Interval = 60000;
			timer.Tick += delegate { Invalidate(); };
			timer.Enabled = true;
		}

		public Color PercentageBarColor
		{
			get { return percentageBarColor; }
			set { percentageBarColor = value; Invalidate(); }
		}

		// Charge in percent of the first power supply with a capacity file, else 100.
		static int Percent()
		{
			try
			{
				foreach (string dir in Directory.GetDirectories("/sys/class/power_supply"))
				{
					string f = Path.Combine(dir, "capacity");
					if (File.Exists(f))
						return Math.Max(0, Math.Min(100, int.Parse(File.ReadAllText(f).Trim())));
				}
			}
			catch
			{
			}
			return 100;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			int pc = Percent();
			Rectangle rc = new Rectangle(0, 0, Width - 1, Height - 1);
			using (Brush b = new SolidBrush(percentageBarColor))
				e.Graphics.FillRectangle(b, 0, 0, (Width - 1) * pc / 100, Height - 1);
			e.Graphics.DrawRectangle(SystemPens.ControlText, rc);
			TextRenderer.DrawText(e.Graphics, pc + "%", Font, rc, ForeColor,
				TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
			base.OnPaint(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				timer.Dispose();
			base.Dispose(disposing);
		}
	}
}
