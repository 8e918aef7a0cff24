// Stand-in for FSEngine, the Windows CE shell's full-screen switch that hides the task bar:
// only keeps whether full screen is on.
namespace com.bratanix
{
	public class FSEngine
	{
		public bool IsInitialized;
		public bool IsFullScreen;

		public void InitFullScreen()
		{
			IsInitialized = true;
		}

		public void DoFullScreen(bool fullScreen)
		{
			IsFullScreen = fullScreen;
		}
	}
}
