using Xamarin.Forms;

namespace Receiving.Controls
{
	/// <summary>
	/// Check box whose state binds as Checked, two-way like IsChecked.
	/// </summary>
	public class CustomCheckbox : CheckBox
	{
		public static readonly BindableProperty CheckedProperty = IsCheckedProperty;
	}
}
