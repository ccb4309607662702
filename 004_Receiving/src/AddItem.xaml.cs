/*
 * Runs a modal page that creates or edits one TransactionItem for a receiving header, opened from
 * either a LineItemDetail or a LineItemList. Each constructor builds or adopts localItem and binds
 * the page to it. The text-changed handlers then copy each entry's parsed value into localItem and
 * recompute extended cost, extended retail and GP, so the labels follow typing. On OK,
 * ValidateFields copies the quantities, cost and price, the other entries are copied, and
 * SaveNewItem writes the item through DALLocal. Only a successful save refreshes the caller and
 * closes the page; Cancel closes without saving, though values already copied into localItem stay
 * on that object.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Receiving
{	
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AddItem : ContentPage
	{
		/// <summary>
		/// Only one of Caller and ListCaller is set, by whichever constructor ran, and Ok_OnClicked
		/// notifies that one.
		/// </summary>
		private LineItemDetail Caller = null;
		private LineItemList ListCaller = null;
		private int CurrentHeader;
		private string VendorID;
		/// <summary>
		/// Bound to the page and shared by every handler, so an existing item passed in is changed
		/// in place.
		/// </summary>
		private TransactionItem localItem;
		private string Localbarcode = "";
		/// <summary>
		/// When false, typing in QuantityPurchased does not update localItem.Quantity.
		/// </summary>
		private bool NewItem = false;

        /// <summary>
        /// Used from LineItemDetail: a new item starts with purchase quantity 1 and the vendor ID
        /// as VendorItemID, an existing one has its cost and price written to the entries, and GP
        /// is shown at once.
        /// </summary>
        public AddItem (LineItemDetail caller, int currentHeader, string vendorID, string barcode, bool newItem, TransactionItem existingItem = null)
		{
			Caller = caller;
			CurrentHeader = currentHeader;
			Localbarcode = barcode;
			VendorID = vendorID;
			InitializeComponent ();
			NewItem = newItem;
			if (newItem)
			{
				localItem = new TransactionItem();
				localItem.PurchaseQty = 1;
				localItem.Barcode = Localbarcode;
				localItem.HeaderId = CurrentHeader;
				localItem.VendorItemID = VendorID;
			}
			else
			{
				if (existingItem != null)
				{
					localItem = existingItem;
					SetValues();
				}
			}

			GP.Text = GPCalculations.CalculateGP(localItem.PurchaseQty, localItem.SellQty, localItem.Cost, localItem.DeferredRebates,
				localItem.Price).ToString() + "%";
			BindingContext = localItem;
		}

		/// <summary>
		/// Rounds for display, e.g. cost 1.23456 becomes "1.2346" and price 2.5 becomes "2.50",
		/// since decimal keeps the formatted scale.
		/// </summary>
		private void SetValues()
		{
			Cost.Text = Convert.ToDecimal(string.Format("{0:0.0000}", localItem.Cost)).ToString();
			Price.Text = Convert.ToDecimal(string.Format("{0:0.00}", localItem.Price)).ToString();
		}

		protected override bool OnBackButtonPressed()
		{
			return base.OnBackButtonPressed();
		}

		/// <summary>
		/// Used from LineItemList: shows the barcode, and a new item starts with purchase and sell
		/// quantity 1 and no VendorItemID; cost, price and GP are not filled here.
		/// </summary>
		public AddItem(LineItemList caller, int currentHeader, string vendorID, string barcode, bool newItem, TransactionItem existingItem = null)
		{
			ListCaller = caller;
			CurrentHeader = currentHeader;
			Localbarcode = barcode;
			VendorID = vendorID;
			InitializeComponent();
			NewItem = newItem;
			Barcode.Text = barcode;

			if (newItem)
			{
				localItem = new TransactionItem();
				localItem.PurchaseQty = 1;
				PurchaseQty.Text = "1";
				SellQty.Text = "1";
				localItem.SellQty = 1;
				localItem.Barcode = Localbarcode;
				localItem.HeaderId = CurrentHeader;
				localItem.VendorItemID = null;
			}
			else
			{
				if (existingItem != null)
				{
					localItem = existingItem;
				}
			}
			BindingContext = localItem;
		}

		private void Cancel_OnClicked(object sender, EventArgs e)
		{
			Navigation.PopModalAsync();
		}

		/// <summary>
		/// False for empty text or any text Convert.ToDecimal rejects, including values too large
		/// for decimal.
		/// </summary>
		bool ValidateNumberField(String fieldContents)
		{
			if (String.IsNullOrEmpty(fieldContents))
				return false;
			
			try
			{
				Convert.ToDecimal(fieldContents);
				return true;
			}
			catch (Exception ex)
			{
				return false;
			}
		}

		/// <summary>
		/// Returns 0 for any text that does not parse, so handlers never throw on partial input.
		/// </summary>
		decimal SetField( Entry entry)
		{
			try
			{
				return Convert.ToDecimal(entry.Text);
			}
			catch (Exception ex)
			{ }
			return 0;
		}
		
		/// <summary>
		/// Checks in order purchase and sell quantity present, each nonzero, then cost, then price,
		/// writing each into localItem as it passes, so a later failure leaves earlier values
		/// changed.
		/// </summary>
		bool ValidateFields(out string errorMessage)
		{
			if (ValidateNumberField(PurchaseQty.Text) && ValidateNumberField(SellQty.Text))
			{
				errorMessage = "";
				localItem.PurchaseQty = Convert.ToDecimal(PurchaseQty.Text);
				if (localItem.PurchaseQty == 0)
				{
					errorMessage = "Purchase Quantity cannot be zero.";
					return false;

				}

				localItem.SellQty = Convert.ToDecimal(SellQty.Text);
				if (localItem.SellQty == 0)
				{
					errorMessage = "Sell Quantity cannot be zero.";
					return false;
				}

				if (ValidateNumberField(Cost.Text))
				{
					localItem.Cost = Convert.ToDecimal(Cost.Text);
					if (ValidateNumberField(Price.Text))
					{
						localItem.Price = Convert.ToDecimal(Price.Text);
						return true;
					}

					errorMessage = "Price missing or invalid";
					return false;
				}
				errorMessage = "Cost missing or invalid.";
				return false;
			}

			errorMessage = "Package size missing or invalid.";
			return false;
		}
		
		/// <summary>
		/// A failed check or save shows the message and keeps the page open.
		/// </summary>
		void Ok_OnClicked(object sender, EventArgs e)
		{
			string errorMessage;
			
			if (!ValidateFields(out errorMessage))
			{
				DisplayAlert("Error", errorMessage, "Cancel");
				return;
			}

			localItem.NewItemFlag = true;
			localItem.Name = Name.Text;
			try
			{
				// An unparsable quantity is saved as 0 instead of being rejected.
				localItem.Quantity = Convert.ToDecimal(QuantityPurchased.Text);
			}
			catch (Exception ex)
			{ localItem.Quantity = 0; }

			localItem.Barcode = Barcode.Text;
			localItem.OrderNumber = VendorItem.Text;

			if (!SaveNewItem(localItem, out errorMessage))
			{
				DisplayAlert("Error", errorMessage, "Cancel");
				return;
			}
			// Caller wins if set: it receives the saved object and redraws, while the list reloads
			// the whole header.
			if (Caller != null)
			{
				Caller.LocalItem = localItem;
				Caller.RefreshValues();
			}
			else if (ListCaller != null)
			{
				ListCaller.UpdateList(CurrentHeader);
			}

			Navigation.PopModalAsync();
		}

		/// <summary>
		/// Removes every dollar sign, e.g. "$1,200.00" becomes "1,200.00".
		/// </summary>
		private String MinusDollar(string input)
		{
			return input.Replace("$", "");
		}

		/// <summary>
		/// True unless DALLocal reports Error; an exception's message becomes the error text.
		/// </summary>
		public bool SaveNewItem(TransactionItem itemToSave, out string error)
		{
			try
			{
				return DALLocal.InsertUpdateItemLineScanned(out error, itemToSave.HeaderId, itemToSave) != DALLocal.AddUpdateResult.Error;
			}
			catch (Exception ex)
			{
				error = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// Finishing entry in a field submits the same way as OK.
		/// </summary>
		void Completed(object sender, EventArgs e)
		{
			Ok_OnClicked(sender, e);
		}

		/// <summary>
		/// Decrements only from 1 or more, so the count never goes negative; 0.5 stays 0.5.
		/// </summary>
		private void Minus_OnClicked(object sender, EventArgs e)
		{
			decimal qty = SetField(QuantityPurchased);
			if (qty >= 1)
			{
				qty--;
				QuantityPurchased.Text = qty.ToString();
				// Called directly so totals and GP update right away.
				QuantityPurchased_OnTextChanged(sender, null);
			}
		}

		/// <summary>
		/// Unparsable text counts as 0, so it becomes 1.
		/// </summary>
		private void Plus_OnClicked(object sender, EventArgs e)
		{
			decimal qty = SetField(QuantityPurchased);
			qty++;
			QuantityPurchased.Text = qty.ToString();
			QuantityPurchased_OnTextChanged(sender, null);
		}

		/// <summary>
		/// Units sold per unit purchased, e.g. 12 and 1 give 12; a sell quantity of 0 is treated as
		/// 1, and an overflowing division returns purchaseQty.
		/// </summary>
		decimal PurchaseContext(decimal purchaseQty, decimal sellQty)
		{
            try
            {
				if (sellQty == 0)
					sellQty = 1;
				
				return purchaseQty / sellQty;
            }
            catch (Exception E)
            {
				return purchaseQty; 
            }
			
		}
		
		/// <summary>
		/// E.g. cost 10, quantity 2 gives 20; price 1.50, quantity 2, ratio 12 gives 36, both shown
		/// in the current culture's currency format.
		/// </summary>
		public void CalculateExtendedCost(TransactionItem item, Label ExtendedCost, Label ExtendedPrice) 
		{
			item.ExtendedCost = item.Cost * item.Quantity;
			ExtendedCost.Text = item.ExtendedCost.ToString("C");

			item.ExtendedRetail = item.Price * item.Quantity * PurchaseContext(item.PurchaseQty, item.SellQty);
			ExtendedPrice.Text = item.ExtendedRetail.ToString("C");
		}

		/// <summary>
		/// Existing items keep their stored Quantity here, so only new items follow the entry.
		/// </summary>
		private void QuantityPurchased_OnTextChanged(object sender, TextChangedEventArgs e)
		{
			if (NewItem)
				localItem.Quantity = SetField(QuantityPurchased);
			CalculateExtendedCost(localItem, ExtendedCost, ExtendedPrice);
			GP.Text = GPCalculations.CalculateGP(localItem.PurchaseQty, localItem.SellQty, localItem.Cost, localItem.DeferredRebates, localItem.Price).ToString() + "%";
		}

		/// <summary>
		/// Cost, price, purchase and sell quantity handlers share this pattern: store the parsed
		/// value (0 if unparsable), then recompute totals and GP.
		/// </summary>
		private void Cost_OnTextChanged(object sender, TextChangedEventArgs e)
		{
			localItem.Cost = SetField(Cost);
			CalculateExtendedCost(localItem, ExtendedCost, ExtendedPrice);
			GP.Text = GPCalculations.CalculateGP(localItem.PurchaseQty, localItem.SellQty, localItem.Cost, localItem.DeferredRebates, localItem.Price).ToString() + "%";
		}

		private void Price_OnTextChanged(object sender, TextChangedEventArgs e)
		{
			localItem.Price = SetField(Price);
			CalculateExtendedCost(localItem, ExtendedCost, ExtendedPrice);
			GP.Text = GPCalculations.CalculateGP(localItem.PurchaseQty, localItem.SellQty, localItem.Cost, localItem.DeferredRebates, localItem.Price).ToString() + "%";
		}

		private void PurchaseQty_TextChanged(object sender, TextChangedEventArgs e)
		{
			localItem.PurchaseQty = SetField(PurchaseQty);
			CalculateExtendedCost(localItem, ExtendedCost, ExtendedPrice);
			GP.Text = GPCalculations.CalculateGP(localItem.PurchaseQty, localItem.SellQty, localItem.Cost, localItem.DeferredRebates, localItem.Price).ToString() + "%";
		}

		private void SellQty_TextChanged(object sender, TextChangedEventArgs e)
		{
			localItem.SellQty = SetField(SellQty);
			CalculateExtendedCost(localItem, ExtendedCost, ExtendedPrice);
			GP.Text = GPCalculations.CalculateGP(localItem.PurchaseQty, localItem.SellQty, localItem.Cost, localItem.DeferredRebates, localItem.Price).ToString() + "%";
		}
	}
}
