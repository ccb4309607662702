using Xamarin.Forms;

namespace Receiving.Controls
{
	/// <summary>
	/// Entry whose keyboard shows a Done key; Completed fires when it is pressed.
	/// </summary>
	public class DoneEntry : Entry
	{
		public DoneEntry()
		{
			ReturnType = ReturnType.Done;
		}
	}
}
