using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Receiving.Controls;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace Receiving.Pages
{
	/// <summary>
	/// The main menu: each job opens modally, the connection state shows at the top, and the back
	/// office calls report their result in an alert.
	/// </summary>
	public class MenuPage : NetworkStatus
	{
		public MenuButton LotteryButton;
		private readonly Label _connection = new Label { FontSize = 18 };

		public MenuPage()
		{
			Title = "Menu";
			MainSettings.Load(out string error);
			MainSettings.CurrentSettings = AppSettings.GetSettings();

			// The lottery menu is built on each tap, so its buttons follow the settings of the
			// master refreshed last.
			LotteryButton = new MenuButton { Text = "Lottery", IsVisible = MainSettings.CurrentSettings.LotteryEnabled };
			LotteryButton.Clicked += (s, e) => Navigation.PushModalAsync(new NavigationPage(new LotteryMenu()));

			Content = new ScrollView
			{
				Content = new StackLayout
				{
					Children =
					{
						_connection,
						new SlidingTrayButton(new InvoicePage(), "Receiving"),
						new SlidingTrayButton(new Inquiry(), "Inquiry"),
						new SlidingTrayButton(new PhysicalCount(), "Physical Count"),
						new SlidingTrayButton(new SimplePhysicalCount(), "Simple Count"),
						LotteryButton,
						new SlidingTrayButton(new UploadForm(), "Upload"),
						MakeButton("Refresh Master", (s, e) => Navigation.PushPopupAsync(new Popups.ProgressBar(this))),
						MakeButton("Send Database", SendDatabase_Clicked),
						MakeButton("Get Items", GetItems_Clicked),
						MakeButton("Send Counts", SendCounts_Clicked),
						new SlidingTrayButton(new SettingsDetails(), "Settings")
					}
				}
			};
		}

		protected override void HandleInternetStatus(bool internetConnected)
		{
			_connection.Text = internetConnected ? "Connected" : "Not connected";
		}

		private static MenuButton MakeButton(string text, EventHandler clicked)
		{
			var button = new MenuButton { Text = text };
			button.Clicked += clicked;
			return button;
		}

		private void SendDatabase_Clicked(object sender, EventArgs e)
		{
			CallBackOffice("Database sent.", (portal, url) =>
			{
				var contents = DALLocal.GetLocalDbContents();
				return portal.SendDatabaseToWebService(this, url, contents.ErrorMessage, contents.Contents, MainSettings.IsBackOffice == true,
					MainSettings.selectedCompany.CompanyId, MainSettings.selectedStore.StoreID);
			});
		}

		private void GetItems_Clicked(object sender, EventArgs e)
		{
			CallBackOffice("Items received.", (portal, url) => portal.GetItemPkgContentInJsonFormat(this, url, new Guid(MainSettings.selectedCompany.CompanyId)));
		}

		private void SendCounts_Clicked(object sender, EventArgs e)
		{
			CallBackOffice("Counts sent.", (portal, url) =>
			{
				var counts = DALLocal.GetAllSimplePhysicalCountDataForStore(MainSettings.selectedStore.StoreID, out string error);
				return portal.PutSimplePhysicalCountData(this, url, JsonConvert.SerializeObject(counts), MainSettings.selectedStore.Name);
			});
		}

		/// <summary>
		/// Needs a web service, company and store chosen in Settings; the portal shows its own
		/// errors, this says whether the call worked.
		/// </summary>
		private async void CallBackOffice(string done, Func<IWebPortal, string, Task<bool>> call)
		{
			string message;
			try
			{
				MainSettings.Load(out message);
				message = await call(DependencyService.Get<IWebPortal>(), MainSettings.FixUrl(MainSettings.WebServiceUrl)) ? done : "Failed.";
			}
			catch (Exception)
			{
				message = "Choose a web service, company and store in Settings first.";
			}
			await DisplayAlert(Title, message, "Ok");
		}
	}
}
