/*
 * Builds a page for choosing and connecting a Bluetooth device, with all state held in a
 * BlueToothModel set as the binding context. The picker, connect and disconnect buttons are bound
 * to model properties, so the model decides which devices are listed and which controls are
 * enabled. The buttons call SetConnected on that same model instance. The page then preselects the
 * previously stored printer.
 */
using Xamarin.Forms;

namespace Receiving
{
    public class BlueToothSetup : ContentPage
    {
        public BlueToothSetup()
        { 
            BindingContext = new BlueToothModel();

            // The stored printer name is read before MainSettings.Load runs just below, so it
            // holds whatever MainSettings contained at that moment.
            string prinSelected = MainSettings.BlueToothPrinterSelected;

            Picker picker = new Picker
            {
                Title = "Select a bluetooth device:"
            };

            picker.SetBinding(Picker.ItemsSourceProperty, "ListOfDevices");
            picker.SetBinding(Picker.SelectedItemProperty, "SelectedBthDevice");
            picker.SetBinding(Picker.IsEnabledProperty, "IsPickerEnabled");

            string errorMessage;
            MainSettings.Load(out errorMessage);

            Label pickerLabel = new Label
            {
                Text = "Select Device:",
            }; 

            Button connect = new Button { Text = "Connect" };
            connect.SetBinding(Button.IsEnabledProperty, "IsConnectEnabled");
            // Both handlers cast BindingContext back to BlueToothModel, so replacing the binding
            // context with another type would make the clicks throw.
            connect.Clicked += (s, e) => ((BlueToothModel)BindingContext).SetConnected(true);

            Button disconnect = new Button { Text = "Disconnect" };
            disconnect.SetBinding(Button.IsEnabledProperty, "IsDisconnectEnabled");
            disconnect.Clicked += (s, e) => ((BlueToothModel)BindingContext).SetConnected(false);

            int topPadding = 0;

            Content = new StackLayout
            {
                Children = {
                             pickerLabel,
                             picker,
                             connect,
                             disconnect
                            },
                Padding = new Thickness(0, topPadding, 0, 0)
            };
            
            // This runs after the picker's bindings are set, so assigning SelectedItem goes
            // through the SelectedBthDevice binding rather than being overwritten when the
            // bindings are applied.
            if (!string.IsNullOrEmpty(prinSelected))
            {
                picker.SelectedItem = prinSelected;
            }
        }
    }
}
