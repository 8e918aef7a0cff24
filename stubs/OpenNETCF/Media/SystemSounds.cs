// Stand-in for OpenNETCF.Media.SystemSounds of the OpenNETCF device library (Windows CE only):
// Beep.Play() hands on to System.Media.SystemSounds.Beep and stays silent where that fails.
namespace OpenNETCF.Media
{
	public class SystemSound
	{
		public void Play()
		{
			try
			{
				System.Media.SystemSounds.Beep.Play();
			}
			catch
			{
			}
		}
	}

	public static class SystemSounds
	{
		static readonly SystemSound beep = new SystemSound();

		public static SystemSound Beep
		{
			get { return beep; }
		}
	}
}
