/*
 * Shows a dialog that takes a category name and saves it through DAL for the store and company
 * currently selected in MainSettings. OnCreateView inflates the layout, loads the settings and
 * wires both buttons. On save, a new category becomes the selected vendor, the settings are saved,
 * and RefreshMyCategory asks the host to reload its category list. If the name already exists, an
 * alert offers to delete it instead. Every dismissal is passed on to the host activity.
 */
namespace LocalDataAccess.Droid
{
    using System;
    using Android.Content;
    using Android.OS;
    using Android.Support.V7.App;
    using Android.Views;
    using Android.Widget;
    using LocalDataAccess;
    using Receiving;
    using Receiving.Droid;
    using System.ServiceModel;
    using System.Text;

    /// <summary>
    /// Hosted by an activity that must implement IDialogInterfaceOnDismissListener, because
    /// OnDismiss casts to it.
    /// </summary>
    internal class AddCategory : AppCompatDialogFragment
    {
        private EditText mCategoryText;
        private Button mBtnSelectionCompleted;
        private Button mBtnCancelled;

        // delegate
        public event EventHandler RefreshMyCategory;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            this.Dialog.SetTitle("Add Category");

            // attachToRoot is false because the fragment attaches the returned view itself.
            var view = inflater.Inflate(Resource.Layout.add_edit_category_line, container, false);

            mCategoryText = view.FindViewById<EditText>(Resource.Id.txtCategory);
            mBtnSelectionCompleted = view.FindViewById<Button>(Resource.Id.btnSaveNewCategory);
            mBtnCancelled = view.FindViewById<Button>(Resource.Id.btnCancelRequest2);

            mCategoryText.Text = "";
            mCategoryText.RequestFocus();

            // Keeps the soft keyboard open so the focused field can be typed into at once.
            this.Activity.Window.SetSoftInputMode(SoftInput.AlwaysVisible);

            // Settings are loaded once per view, so the store and company come from this
            // snapshot when saving.
            string strErrorMsg;
            // Load reports failure through the out string rather than by throwing, so the dialog
            // still opens after an error is shown.
            MainSettings.Load(out strErrorMsg);
            if (!string.IsNullOrEmpty(strErrorMsg))
            {
                MainActivity.ShowError("Exception", strErrorMsg, this.Activity);
            }

         mBtnSelectionCompleted.Click += this.mBtnSelectionCompleted_Click;
            mBtnCancelled.Click += this.mBtnCancelled_Click;

            return view;
        }

        private async void mBtnCancelled_Click(object sender, EventArgs e)
        {
            this.Dismiss();
        } // end of mBtnCancelled_Click

        /// <summary>
        /// Handle the SELECT button in the dialog.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The even arguements.
        /// </param>
        private async void mBtnSelectionCompleted_Click(object sender, EventArgs e)
        {
            // An empty or whitespace-only field is rejected here.
            if (this.mCategoryText.Text.Trim() == "")
            {
                // Shows an inline error on the field; nothing is saved and the dialog stays open.
                this.mCategoryText.Error = Resources.GetString(Resource.String.enter_valid_category);
                return;
            }

            string strErrorMsg = string.Empty;
            var recordSaved = new ClientCategory();

            // If no store or company is selected, the null-conditional leaves these fields null.
            recordSaved.StoreName = MainSettings.selectedStore?.Name;
            recordSaved.ClientNumber = MainSettings.selectedCompany?.Name;
            recordSaved.Category = this.mCategoryText.Text.Trim();

            // Only the two results tested below are handled; any other result leads straight to
            // Dismiss.
            var result = DAL.AddNewCategory(recordSaved, out strErrorMsg);

            if (!string.IsNullOrEmpty(strErrorMsg))
                MainActivity.ShowError("Exception", strErrorMsg, this.Activity);

            if (result == DAL.AddCategoryResult.NewCategoryCreated)
            {
                // The chained assignment gives the record and the selected vendor the same trimmed
                // text.
                MainSettings.SelectedVendor = recordSaved.Category = this.mCategoryText.Text.Trim();

                string errMsg = string.Empty;
                bool returnResult = MainSettings.Save(out errMsg);
                if (!string.IsNullOrEmpty(errMsg))
                {
                    MainActivity.ShowError("Exception", errMsg, this.Activity);
                }

                // A false return gets its own message, so the user may see this as well as any
                // exception text from errMsg.
                if (returnResult == false)
                {
                    string strMessage = "Unable to save settings changes.";
                    strMessage += System.Environment.NewLine + "Make sure this device has been allocated a unique CLIENT NAME in main settings";
                    MainActivity.ShowError("Error", strMessage, this.Activity);
                }

                // Fire off the event to update the category spinner, cause this activity cannot update the spinner because rotation will reset it
                RefreshMyCategory(this, null);
            }
            else if (result == DAL.AddCategoryResult.CategoryAlreadyExists)
            {
                Android.App.AlertDialog alert = new Android.App.AlertDialog.Builder(this.Context).Create();
                alert.SetTitle("Category Exists");

                alert.SetMessage("Delete it?");

                // Deletion happens only when OK is tapped, using the client, store and category
                // captured from recordSaved.
                alert.SetButton("OK", (c, ev) =>
                {
                    // delete the category
                    DAL.DeleteCategoryByName(recordSaved.ClientNumber, recordSaved.StoreName, recordSaved.Category);

                    // Fire off the event to update the category spinner, cause this activity cannot update the spinner because rotation will reset it
                    RefreshMyCategory(this, null);
                });

                // CANCEL only closes the alert; the existing category stays.
                alert.SetButton2("CANCEL", (c, ev) => { });

                alert.Show();
            }

            // Reached on every path that passes validation, including right after the alert is
            // shown.
            this.Dismiss();
        } // end of mBtnSelectionCompleted_Click

        public override void OnDismiss(IDialogInterface dialog)
        {
            // The cast throws if the host activity does not implement
            // IDialogInterfaceOnDismissListener.
            base.OnDismiss(dialog);
            ((IDialogInterfaceOnDismissListener)this.Activity).OnDismiss(dialog);
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            // The window feature is requested before base.OnActivityCreated, which is where the
            // dialog receives its content view.
            this.Dialog.Window.RequestFeature(WindowFeatures.NoTitle);

            base.OnActivityCreated(savedInstanceState);

            Dialog.Window.Attributes.SoftInputMode = SoftInput.AlwaysVisible;
        }
    }
}
