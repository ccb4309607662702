/*
 * Base page that passes scanner messages on to subclasses. Setting DestinationType pushes the
 * scanner state to the platform IMessage service. OnAppearing subscribes on MessagingCenter under
 * a name derived from that type, so DestinationType must be set before the page appears. Each
 * received string goes to SetData, which splits off the barcode type into the static BarCodeType
 * and hands the value to the overridable SetScanData.
 */
using System;
using Xamarin.Forms;
using Receiving.Pages;

namespace Receiving.Pages
{
	public class ScanPage : ContentPage
	{
		MainSettings.ScannerStateType _destinationType;
		public MainSettings.ScannerStateType DestinationType
		{
			get { return _destinationType; }
			set
			{
				_destinationType = value;
				// The platform service is told on every assignment, even when the value is
				// unchanged.
				DependencyService.Get<IMessage>().SetScannerState(_destinationType);
			}
		}
		string SenderScreen = null;
		/// <summary>
		/// Static, so the guard is shared by all ScanPage instances.
		/// </summary>
		static bool AlreadyScanning = false;
		public static string BarCodeType = "";

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Each page keeps the message name it subscribed under, so it unsubscribes only its
			// own; unknown types map to "Off".
			SenderScreen = GetDestinationString(DestinationType);

			// A page left at Off gets no subscription. Unsubscribing first keeps a reappearing
			// page from holding two handlers.
			if (DestinationType != MainSettings.ScannerStateType.Off)
			{
				MessagingCenter.Unsubscribe<string>(Application.Current, SenderScreen);
				MessagingCenter.Subscribe<string>(Application.Current, SenderScreen, (sender) =>
				{
					SetData(sender);
				});
			}
		}
		string GetDestinationString(MainSettings.ScannerStateType type)
		{
			switch (type)
			{
				case MainSettings.ScannerStateType.Inquiry:
					return "Inquiry";
				case MainSettings.ScannerStateType.LineItemDetail:
					return "LineItemDetail";
				case MainSettings.ScannerStateType.LineItemList:
					return "LineItemList";
				case MainSettings.ScannerStateType.PhysicalCount:
					return "PhysicalCount";
				case MainSettings.ScannerStateType.Off:
					return "Off";
				case MainSettings.ScannerStateType.VendorListPick:
					return "VendorListPick";
				case MainSettings.ScannerStateType.SimplePhysicalCount:
					return "SimplePhysicalCount";
				case MainSettings.ScannerStateType.LotteryReceiving:
					return "LotteryReceiving";
				default:
					return "Off";
			}
		}

		protected override void OnDisappearing()
		{
			MessagingCenter.Unsubscribe<string>(Application.Current, SenderScreen);
			base.OnDisappearing();
		}

		protected virtual void SetScanData(string barcode)
		{
			
		}

		public void SetData(string barcode)
		{
			// "12345,EAN13" sets BarCodeType to "EAN13" and passes "12345"; "12345" or "a,b,c"
			// leave BarCodeType empty and pass the first piece.
			string[] vals = barcode.Split(',');
			if(vals.Length == 2)
			{
				BarCodeType = vals[1];
			}else{
				BarCodeType = "";
			}

			try
			{
				if (!AlreadyScanning)
				{
					AlreadyScanning = true; //we need this to prevent any funkiness from double or more fires when blasting the barcode scanner with multiple scans
					SetScanData(vals[0]);
				}
			}
			catch (Exception e)
			{
				DALLocal.Log("Error handling a scan " + e.Message, e.StackTrace);
			}
			finally
			{
				// Runs whether SetScanData returns or throws, so a failed scan does not block
				// later ones.
				AlreadyScanning = false;
			}
		}
	}
}
