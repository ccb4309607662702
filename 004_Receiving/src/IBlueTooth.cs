/*
 * Contract for printing label text to a named Bluetooth device, listing paired devices, and
 * cancelling.
 */
using System.Collections.ObjectModel;

namespace Receiving
{
	public interface IBlueTooth
	{
		void PrintLabelInterface(string name, string labelContents, int sleepTime = 200);

		ObservableCollection<string> PairedDevices();

        void Cancel();
	}
}
