/*
 * Builds label commands in the ZPL printer language and sends them to the Bluetooth printer chosen
 * in MainSettings through the IBlueTooth service that DependencyService resolves. MakeMyZPLLabel
 * puts the data straight into one complete label. MakeMyZPLLabelContainer and
 * MakeMyZPLLabelContents split the same layout in two. The container stores the layout on the
 * printer as R: plus the file name, with numbered fields. The contents recall that stored format
 * and fill field 1 with the store, 2 with the barcode, 3 with the price and 4 with the name, so
 * the container has to reach the printer before any contents that name it.
 */
using System;
using Xamarin.Forms;

namespace Receiving
{
	static class LabelPrint
	{
		public static void TestPrint()
		{
			string contents = MakeMyZPLLabel("Sample MARKET", "Bubble Yum JR WaterMelon Gum", "034000008582", "$1.29", "UPC A");
			// Print sends its argument the same way, and both read the printer name from
			// MainSettings at call time, so a change in settings applies to the next print.
			DependencyService.Get<IBlueTooth>().PrintLabelInterface(MainSettings.BlueToothPrinterSelected, contents, 200);
		}

		public static void Print(string contents)
		{
			DependencyService.Get<IBlueTooth>().PrintLabelInterface(MainSettings.BlueToothPrinterSelected, contents, 200);
		}

		/// <summary>
		/// For filename SHELF.ZPL and store S the output is ^XA, then ^XFR:SHELF.ZPL, then
		/// ^FN1^FDS^FS and the same for fields 2 to 4, then ^XZ, each followed by CR LF; ^XF
		/// recalls the stored format, ^FD gives a field's data and ^FS ends it.
		/// </summary>
		public static string MakeMyZPLLabelContents(string filename, string store, string name, string barcode, string priceValue, string barcodeType)
		{
			string ZPLCommand;

			string XA = "^XA\r\n";
			string RunTheLabelFormatCommandWithName = "^XFR:" + filename + "\r\n";
			string FN1;
			string FN2;
			string FN3;
			string FN4;
			string XZ = "^XZ\r\n";


			FN1 = "^FN1^FD" + store + "^FS\r\n";
			FN2 = "^FN2^FD" + barcode + "^FS\r\n";
			FN3 = "^FN3^FD" + priceValue + "^FS\r\n";
			FN4 = "^FN4^FD" + name + "^FS\r\n";

			ZPLCommand = XA + RunTheLabelFormatCommandWithName + FN1 + FN2 + FN3 + FN4 + XZ;
				
			return ZPLCommand;
		}

		/// <summary>
		/// ^DF saves everything up to ^XZ under the given name instead of printing it, and each ^FN
		/// marks a slot. The store is placed at 120,40 and the name at 120,220 in font D, 20 high
		/// and 10 wide. The barcode goes at 120,70 with a height of 120, and the price at 320,125
		/// in font D, 30 by 15.
		/// </summary>
		public static string MakeMyZPLLabelContainer(string filename, string barcodeType)
		{
			string ZPLCommand;
			string FONTSPOTX = "120";
			string FONTSPOTY = "40";
			string FONTSIZE = "20";
			string FONTWIDTH = "10";
			string BARCODESPOTX = "120";
			string BARCODESPOTY = "70";
			string BARCODEHEIGHT = "120";


			string XA = "^XA\r\n";
			string BeginFormat = "^DFR:" + filename + "^FS\r\n";

			string renderFontStoreOnZPL = "^FO" + FONTSPOTX + "," + FONTSPOTY;

			string useTheFont = "^ADN," + FONTSIZE + "," + FONTWIDTH;
			int xPos = 320;
			int yPos = 125;


			string StoreData = "^FN1";
			string LineBreak1 = "^FS\r\n";

			string renderBarcodeOnZPL = "^FO" + BARCODESPOTX + "," + BARCODESPOTY;

			// For "ean13" this gives ^BEN,120.
			string renderBarcodeWidth = getProperZPLforBarcode(barcodeType) + "," + BARCODEHEIGHT;

			string BarCodeData = "^FN2";


			string PriceData = "^FN3";
			string MyNewFont = "^ADN,30,15";
			string priceRenderOnScreen = "^FO" + xPos + "," + yPos + MyNewFont + PriceData + LineBreak1;

			string ProductData = "^FN4";

			string renderFontSubHeadOnZPL = "^FO" + BARCODESPOTX + ",220" + useTheFont;
			string subHeadZPL = renderFontSubHeadOnZPL + ProductData + LineBreak1;

			string XZ = "^XZ\r\n";

			ZPLCommand = XA + BeginFormat + renderFontStoreOnZPL + useTheFont + StoreData + LineBreak1 + renderBarcodeOnZPL + renderBarcodeWidth + BarCodeData + LineBreak1 + priceRenderOnScreen + subHeadZPL + XZ;

			return ZPLCommand;
		}
		/// <summary>
		/// Uses the same positions and fonts as the stored container but puts the ^FD data inline,
		/// so no stored format is needed; the top line reads Store: followed by the store name, for
		/// example Store:Sample MARKET.
		/// </summary>
		public static string MakeMyZPLLabel(string store, string name, string barcode, string priceValue, string barcodeType)
		{
			string ZPLCommand;
			string store1;
			string productDetails;
			string barcodenumber;
			string priceTag;
			string FONTSPOTX = "120";
			string FONTSPOTY = "40";
			string FONTSIZE = "20";
			string FONTWIDTH = "10";
			string BARCODESPOTX = "120";
			string BARCODESPOTY = "70";
			string BARCODEHEIGHT = "120";

			string XA = "^XA\r\n";
			string renderFontStoreOnZPL = "^FO" + FONTSPOTX + "," + FONTSPOTY;

			string useTheFont = "^ADN," + FONTSIZE + "," + FONTWIDTH;
			int xPos = 320;
			int yPos = 125;

			store1 = "^FD" + "Store:" + store + "\r\n";
			string LineBreak1 = "^FS\r\n";

			string renderBarcodeOnZPL = "^FO" + BARCODESPOTX + "," + BARCODESPOTY;

			string renderBarcodeWidth = getProperZPLforBarcode(barcodeType) + "," + BARCODEHEIGHT + "\r\n";

			barcodenumber = "^FD" + barcode + LineBreak1;
			string MyNewFont = "^ADN,30,15\r\n";
			// With priceValue $1.29 this yields ^FO320,125^ADN,30,15, a line break, then
			// ^FD$1.29^FS.
			priceTag = "^FO" + xPos + "," + yPos + MyNewFont + "^FD" + priceValue + LineBreak1;

			string useTheSmallFont = "^ADN," + FONTSIZE + "," + FONTWIDTH + "\r\n";

			productDetails = "^FO" + BARCODESPOTX + ",220" + useTheSmallFont + "^FD" + name + LineBreak1;

			string XZ = "^XZ\r\n^XA\r\n";

			ZPLCommand = XA + renderFontStoreOnZPL + useTheFont + store1 + LineBreak1 + renderBarcodeOnZPL + renderBarcodeWidth + barcodenumber + priceTag + productDetails + XZ;

			return ZPLCommand;
		}

		private static string getProperZPLforBarcode(string barcodeType)
		{
			// barcodeType must not be null, because ToUpper is called on it. The match ignores
			// case. The callers append the height next, so CODE39 first gives its check digit
			// flag, which comes before the height.
			switch (barcodeType.ToUpper())
			{
				case "UPC A":
					return "^BUN";
				case "UPC E":
					return "^B9N";
				case "CODE39":
					return "^B3N,N";
				case "EAN8":
					return "^B8N";
				case "EAN13":
					return "^BEN";
				// Any other type yields an empty string, so callers emit just a comma and the
				// height where the barcode command would go.
				default:
					return "";
			}
		}

	}
}
