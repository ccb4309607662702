/*
 * Entry subclass that adds no behaviour of its own here.
 */
using Xamarin.Forms;

namespace Receiving.Controls
{
	public class SoftkeyboardDisabledEntry : Entry
	{
		public SoftkeyboardDisabledEntry()
		{
		}
	}
}
