/*
 * Entry that always shows the numeric keyboard.
 */
using Xamarin.Forms;

namespace Receiving.Controls
{
	public class NegativeEntry : Entry
	{
		public NegativeEntry()
		{
			Keyboard = Keyboard.Numeric;
		}
	}
}
