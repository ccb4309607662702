using Xamarin.Forms;

namespace Receiving
{
    public class BlueToothSetup : ContentPage
    {
        public BlueToothSetup()
        { 
            BindingContext = new BlueToothModel();

            // Read before Load below, so this is the value held before settings are reloaded.
            string prinSelected = MainSettings.BlueToothPrinterSelected;

            Picker picker = new Picker
            {
                Title = "Select a bluetooth device:"
            };

            // Picker contents, selection and enabled state all come from BlueToothModel by
            // property name, so renaming those properties breaks the bindings silently.
            picker.SetBinding(Picker.ItemsSourceProperty, "ListOfDevices");
            picker.SetBinding(Picker.SelectedItemProperty, "SelectedBthDevice");
            picker.SetBinding(Picker.IsEnabledProperty, "IsPickerEnabled");

            string errorMessage;
            MainSettings.Load(out errorMessage);

            Label pickerLabel = new Label
            {
                Text = "Select Device:",
            }; 

            int topPadding = 0;

            Content = new StackLayout
            {
                Children = {
                             pickerLabel,
                             picker
                            },
                Padding = new Thickness(0, topPadding, 0, 0)
            };
            
            // Selecting the saved printer after the bindings are set pushes it into
            // SelectedBthDevice; an empty value keeps the picker unselected.
            if (!string.IsNullOrEmpty(prinSelected))
            {
                picker.SelectedItem = prinSelected;
            }
        }
    }
}
