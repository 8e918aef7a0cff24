// Stand-in for ScreenMode, the Windows CE display rotation helper: keeps the orientation for the
// run in a static field instead of turning the device's display.
namespace com.bratanix
{
	public class ScreenMode
	{
		// The orientation as the device codes it: 0, 1 for 90, 2 for 180, 4 for 270 degrees.
		static int mode = 0;

		public bool CanChangeMode()
		{
			return true;
		}

		public int QueryMode()
		{
			return mode;
		}

		// Takes the angle in degrees, 0, 90, 180 or 270; any other angle leaves the mode as it is.
		public void ChangeMode(int degrees)
		{
			switch (degrees)
			{
				case 0: mode = 0; break;
				case 90: mode = 1; break;
				case 180: mode = 2; break;
				case 270: mode = 4; break;
			}
		}
	}
}
