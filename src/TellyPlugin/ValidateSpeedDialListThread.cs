/*
 * Runs on a background thread and asks each speed-dial list to verify its underlying data.
 */
namespace TellyPlugin
{
	/// <summary>
	/// Summary description for ValidateSpeedDialListThread.
	/// </summary>
	public class ValidateSpeedDialListThread
	{
		private SpeedDialLists m_lists = null;
		
		public ValidateSpeedDialListThread(SpeedDialLists lists)
		{
			m_lists = lists;
		}

		public void DoThread()
		{
			// Data.Count is read on each pass, so the loop follows the collection's current size.
			for (int i=0;i<m_lists.Data.Count;i++)
			{
				SpeedDialList sdl = m_lists.SpeedDialListFromIndex(i);
				sdl.VerifyUnderlyingData();
				
			}
		}
	}
}
