/*
 * Edits one receiving invoice header. Fields from app settings are shown or hidden, a vendor is
 * picked from a modal list, and the header is saved through DALLocal before the page closes or
 * moves on to line items. chooseVendor opens a VendorListPick page, and its callback,
 * HandleVendorSelection, writes the chosen vendor into the shared localVersion header and enables
 * Ok. RequirementsMet both validates the form and saves, so Ok and LineItems depend on it. Delete
 * removes the header after confirmation and refreshes the calling InvoicePage.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Receiving
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class InvoiceDetails : ContentPage
	{
		/// <summary>
		/// The header being edited; it is the binding context, and vendor selection and saving
		/// write into it.
		/// </summary>
		TransactionHeader localVersion;
		/// <summary>
		/// Assigned only by the three-argument constructor, yet RequirementsMet, Delete and
		/// LineItems all call into it.
		/// </summary>
		Receiving.Pages.InvoicePage Caller;

		/// <summary>
		/// Only stores the header: Ok, the vendor text, settings-driven visibility and Caller are
		/// left as they are.
		/// </summary>
		public InvoiceDetails(TransactionHeader th)
		{
			InitializeComponent();
			localVersion = th;
		}

		protected override bool OnBackButtonPressed()
		{
			return base.OnBackButtonPressed();
		}

		/// <summary>
		/// Opens the vendor picker with the header's current vendor name preselected.
		/// </summary>
		public async Task QualifyVendor(bool limitVendors)
		{
            await chooseVendor(localVersion.VendorName); //This opens a dialog to set the vendor
		}
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Re-evaluated each time the page reappears, for instance after the line item screen,
            // so a changed item count is reflected in Delete and Vendor.
            if (localVersion != null)
            {
                HideVendorSelection(localVersion.HeaderId);
            }
        }

        /// <summary>
        /// Copies every vendor into a ListItem and marks as Selected any whose Name equals
        /// originalVendor exactly, then shows the picker modally.
        /// </summary>
        private async Task chooseVendor(string originalVendor = "")
        {
            ObservableCollection<Vendor> vendorItems = new ObservableCollection<Vendor>();
            string err;
            vendorItems = MasterDAL.GetVendors(out err);

            ObservableCollection<ListItem> defList = new ObservableCollection<ListItem>();

            foreach (var ven in vendorItems)
            {
                var newList = new ListItem();
                newList.VisibleName = ven.Name;
                newList.Code = ven.Code;
                newList.GuidID = ven.VendorID;
                newList.IsAuthorized = ven.IsAuthorized;
                defList.Add(newList);

                // An empty name marks nothing; the comparison is case-sensitive, so "Select
                // Vendor" matches no vendor unless one has that name.
                if (!String.IsNullOrEmpty(originalVendor))
                {
                    if (ven.Name == originalVendor)
                    {
                        newList.Selected = true;
                    }
                }
            }

            // The selected company's CompanyId is passed to the picker, so without a company, or
            // with an empty vendor list, only a short alert appears and nothing changes.
            if (MainSettings.selectedCompany != null)
            {
                if (defList.Count > 0)
                {
                    VendorListPick VendorDisplay = new VendorListPick("Select a vendor:", defList, HandleVendorSelection, MainSettings.selectedCompany.CompanyId);
                    await Navigation.PushModalAsync(VendorDisplay);
                }
                else
                {
                    DependencyService.Get<IMessage>().ShortAlert("No vendors available.");
                }
            }
            else
            {
                DependencyService.Get<IMessage>().ShortAlert("No company has been selected.");
            }
        }

		/// <summary>
		/// Called by VendorListPick with the chosen item; after this Vendor.Text no longer holds
		/// the placeholder, so RequirementsMet's vendor check passes.
		/// </summary>
		private async void HandleVendorSelection(ListItem vendorReturned, string CompanyID)
		{
            Vendor.Text = vendorReturned.VisibleName;
            Ok.IsEnabled = true;
            localVersion.VendorName = vendorReturned.VisibleName;
            localVersion.VendorID = vendorReturned.GuidID;
		}
        private void HideVendorSelection(int headerId)
        {
            string err;
            // Any existing line item locks the vendor, because items were entered against that
            // vendor. Delete is enabled once the invoice is saved, so a new one keeps it disabled.
            if(DALLocal.GetLineItemsForInvoice(out err, headerId ,false).Count > 0)
            {
                Delete.IsEnabled = true;
                Vendor.IsEnabled = false;
            }
            else
            {
                // HeaderId 0 or less counts as unsaved. Example: HeaderId 12 with no items enables
                // Delete and keeps the vendor editable; HeaderId 0 disables Delete.
                Delete.IsEnabled = headerId > 0;
                Vendor.IsEnabled = true;
            }
        }


        /// <summary>
        /// Delete is first set from bNew, then HideVendorSelection overrides it from the line item
        /// count and HeaderId. So bNew false with HeaderId 0 and no items still ends with Delete
        /// disabled.
        /// </summary>
        public InvoiceDetails(TransactionHeader invoice, Receiving.Pages.InvoicePage caller, bool bNew)
        {
            InitializeComponent();
            Caller = caller;
            if (bNew)
            {
                Delete.IsEnabled = false;
            }
            else
            {
                Delete.IsEnabled = true;
            }
            // A null invoice is replaced so later steps and the binding always have an object.
            if (invoice == null)
            {
                invoice = new TransactionHeader();
            }
            HideVendorSelection(invoice.HeaderId);

            localVersion = invoice;
            // Without a vendor name, Ok stays off and the placeholder text is shown, which
            // RequirementsMet treats as no vendor.
            if(!String.IsNullOrEmpty(localVersion.VendorName))
            {
                Ok.IsEnabled = true;
                Vendor.Text = localVersion.VendorName;
            }
            else
            {
                Ok.IsEnabled = false;
                Vendor.Text = "Select Vendor";
            }

            BindingContext = localVersion;
            // Settings are reloaded into the shared MainSettings.CurrentSettings; RequirementsMet
            // reads the same value, so while it is null nothing can be saved.
            MainSettings.CurrentSettings = AppSettings.GetSettings();
            if (MainSettings.CurrentSettings != null)
            {
                ShiftNumber.IsVisible = MainSettings.CurrentSettings.ShiftRequired;
                ShiftNumberPrompt.IsVisible = MainSettings.CurrentSettings.ShiftRequired;
                InvoiceTotal.IsVisible = MainSettings.CurrentSettings.InvoiceTotalRequired;
                InvoiceTotalPrompt.IsVisible = MainSettings.CurrentSettings.InvoiceTotalRequired;
            }
            else
            {
                DependencyService.Get<IMessage>().ShortAlert("Settings needs to be set. ");
            }
        }
        /// <summary>
        /// Checks total, shift and vendor in that order, alerting and returning false at the first
        /// failure. Returns true only after a save that is not Error and a refresh of the caller.
        /// </summary>
        private bool RequirementsMet()
        {
            string err = "";
            if (MainSettings.CurrentSettings != null)
            {
                // A null invoice number becomes an empty string; the number itself is not
                // required.
                if (InvoiceNumber.Text == null)
                {
                    InvoiceNumber.Text = "";
                }
                if (MainSettings.CurrentSettings.InvoiceTotalRequired && string.IsNullOrEmpty(InvoiceTotal.Text))
                {
                    DependencyService.Get<IMessage>().ShortAlert("InvoiceTotal is required. ");
                    err = "";
                    return false;
                }
                if (MainSettings.CurrentSettings.ShiftRequired && string.IsNullOrEmpty(ShiftNumber.Text))
                {
                    DependencyService.Get<IMessage>().ShortAlert("ShiftNumber is required. ");
                    err = "";
                    return false;
                }
                if (string.IsNullOrEmpty(Vendor.Text) || Vendor.Text == "Select Vendor")
                {
                    DependencyService.Get<IMessage>().ShortAlert("Vendor is required. ");
                    err = "";
                    return false;
                }
                // Saving happens inside this check, so both Ok and Line Items write the header
                // before continuing; a failed save stops them.
                localVersion.TransactionType = "Purchase";
                if (DALLocal.InsertUpdateInvoice(out err, localVersion) == DALLocal.AddUpdateResult.Error)
                {
                    DependencyService.Get<IMessage>().ShortAlert("Unable to save invoice " + err);
                    return false;
                }
                // Refreshes the caller's list so the saved header shows there.
                Caller.Refresh();
                return true;
            }
            else
            {
                DependencyService.Get<IMessage>().ShortAlert("Cannot add invoice until settings are valid.");
                err = "";
                return false;
            }
        }

        /// <summary>
        /// The modal is closed through the application's main page only when validation and saving
        /// succeeded.
        /// </summary>
        private async void Ok_OnClicked(object sender, EventArgs e)
        {
            if (RequirementsMet())
            {
                await Xamarin.Forms.Application.Current.MainPage.Navigation.PopModalAsync();
            }
        }

        private async void Delete_OnClicked(object sender, EventArgs e)
        {
            try
            {
                // Id and number are read before the confirmation dialog and used for the prompt
                // and the delete.
                int TransactionHeaderID = localVersion.HeaderId;
                string InvoiceNumber = localVersion.InvoiceNumber;
                if (await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Delete Invoice?", "Are you sure you want to delete invoice " + InvoiceNumber + "?", "Yes", "No"))
                {
                    string err;

                    // A true result refreshes the caller and closes the modal; false shows the err
                    // text and keeps the page open.
                    if (DALLocal.DeleteTransactionAndChildren(out err, TransactionHeaderID))
                    {
                        Caller.Refresh();
                        await Xamarin.Forms.Application.Current.MainPage.Navigation.PopModalAsync();
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("Error", "Error Deleting Invoice " + err, "Ok");
                    }
                }
            }
            catch(Exception ex)
            {
                // Exceptions from the dialog, delete, refresh or navigation are shown as an alert
                // instead of escaping this async void handler.
                await Application.Current.MainPage.DisplayAlert("Error", "Error Deleting Invoice " + ex.Message, "Ok");
            }
        }

        /// <summary>
        /// Saves the header first, then has the caller open line items for the header's ID and
        /// vendor ID.
        /// </summary>
        private void LineItems_OnClicked(object sender, EventArgs e)
        {
            if (RequirementsMet())
            {
                Caller.OpenLatestDetails(localVersion.HeaderId, localVersion.VendorID);
            }
        }

        private async void Vendor_OnClicked(object sender, EventArgs e)
        {
            // The current text is passed so that vendor is preselected; empty text opens the
            // picker with nothing selected.
            if (!String.IsNullOrEmpty(Vendor.Text))
            {
                await chooseVendor(Vendor.Text);
            }
            else
            {
                await chooseVendor();
            }
        }
	}
}
