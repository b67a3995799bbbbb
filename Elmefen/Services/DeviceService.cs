/*
 * Builds ESC/POS receipt text for a bill, sends it to a Bluetooth printer, and sends SMS notices
 * through an HTTP gateway. Printer layout, header and footer text, and SMS options all come from
 * the key/value settings in the data store. PrintReceipt assembles the body and the footer as two
 * strings, using PrintCharacters and PrintSummary for the fixed-width rows. It passes both
 * strings, with decoded signature images, to the platform Bluetooth service. SendSMS chooses the
 * recipients and calls Send once per request.
 */
using Acr.UserDialogs;
using Elmefen.Models;
using Newtonsoft.Json;
using Prism.Services;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Elmefen.Services
{
    internal class DeviceService : IDeviceService
    {
        private readonly IPageDialogService pageDialogService;

        public DeviceService(IPageDialogService _pageDialogService)
        {
            pageDialogService = _pageDialogService;
        }

        /// <summary>
        /// Resolved through DependencyService on every access, so each settings lookup goes through
        /// whatever store is registered at that moment.
        /// </summary>
        public IDataStore<BillReceipt> Data => DependencyService.Get<IDataStore<BillReceipt>>();

        /// <summary>
        /// Settings and header lines are read before the try block, so a non-numeric
        /// CharactersPerLine or FeedBottom value throws from Convert.ToInt32 to the caller rather
        /// than showing the alert.
        /// </summary>
        public async Task<bool> PrintReceipt(BillReceipt bill, string billType, bool highPriority = false)
        {
            string text = "\x001b" + "@"; // Reset command
            text += "\x001b" + "E" + "\x0001"; // Bold command

            // Dev seetings->
            string _printerId = Data.GetAppSetting("Printer", "");
            int charactersPerLine = Convert.ToInt32(Data.GetAppSetting("CharactersPerLine", "48"));
            int _feedBottom = Convert.ToInt32(Data.GetAppSetting("FeedBottom", "2"));
            // Dev settings<-


            string _title = Data.GetAppSetting("PrintTitle", "");
            string _contact = Data.GetAppSetting("Phone", "");
            string _addressLine1 = Data.GetAppSetting("AddressLine1", "");
            string _addressLine2 = Data.GetAppSetting("AddressLine2", "");
            string _footerLine1 = Data.GetAppSetting("FooterLine1", "");
            string _footerLine2 = Data.GetAppSetting("FooterLine2", "");

            // In ESC/POS, ESC a 1 centers text. The bill type and the title are centered, and
            // alignment stays centered until it is reset after the contact line.
            if (!string.IsNullOrEmpty(billType))
            {
                text += "\x001b" + "a" + "\x0001" + billType + "\n";
            }
            if (!string.IsNullOrEmpty(_title))
            {
                text += "\x001b" + "a" + "\x0001" + _title + "\n";
            }
            if (!string.IsNullOrEmpty(_addressLine1))
            {
                text += _addressLine1.Trim() + "\n";
            }

            if (!string.IsNullOrEmpty(_addressLine2))
            {
                text += _addressLine2.Trim() + "\n";
            }

            if (!string.IsNullOrEmpty(_contact))
            {
                text += _contact.Trim() + "\n";
            }
            text += "\n";
            // Turns alignment back to left and bold off, so every row below prints left-aligned in
            // normal weight.
            text += "\x001b" + "a" + "\x0000";
            text += "\x001b" + "E" + "\x0000"; // Bold command Off

            // With the default width of 48, this prints 48 dashes and a newline.
            text += PrintCharacters("-", charactersPerLine);



            text += PrintSummary("S.No ", bill.BillNumber, charactersPerLine);

            text += PrintSummary("Party Name", bill.Party, charactersPerLine);

            text += PrintSummary("Date", bill.CreatedOn.ToString("dd-MM-yyyy"), charactersPerLine);
            text += PrintSummary("Time", bill.CreatedOn.ToString("hh:mm tt"), charactersPerLine);

            text += PrintSummary("Bill No", bill.BillNumberCustom, charactersPerLine);
            text += PrintSummary("Gate Pass No", bill.GatePassNumber, charactersPerLine);

            text += PrintSummary("Party Name", bill.Party, charactersPerLine);
            text += PrintSummary("Contact #", bill.ContactNumber, charactersPerLine);

            if (!string.IsNullOrEmpty(bill.Ref))
            {
                text += PrintSummary("Refference", bill.Ref, charactersPerLine);
            }

            text += PrintCharacters("-", charactersPerLine);

            text += "Payments" + "\n";

            // Each payment takes one row with its type and a two-decimal amount. Its reference,
            // when present, goes on an unpadded line beneath it.
            foreach (var item in bill.Payments)
            {
                text += PrintSummary(item.PaymentType, $"{item.Amount:0.00}", charactersPerLine);

                if (!string.IsNullOrEmpty(item.Ref))
                {
                    text = text + item.Ref + "\n";
                }
            }

            text += PrintCharacters("-", charactersPerLine);

            try
            {
                // The total is formatted once with two decimals for the row, and that same string
                // is passed to ConvertToWords for the amount-in-words line.
                text += PrintSummary("Total", $"{bill.Payments.Sum(x => x.Amount):0.00}", charactersPerLine);

                text = text + new Util().ConvertToWords($"{bill.Payments.Sum(x => x.Amount):0.00}") + "\n";
                // Both signature fields are passed as base64 text. The staff image stays null when
                // no staff signature exists.
                byte[] signature = DependencyService.Get<IBlueToothService>().LoadImage(bill.Signature);
                byte[] staffSignature = null;
                if (!string.IsNullOrEmpty(bill.StaffSignature))
                {
                    staffSignature = DependencyService.Get<IBlueToothService>().LoadImage(bill.StaffSignature);
                }

                text += "\n";

                // Everything built so far becomes the receipt body, and text is cleared so that
                // only the footer section accumulates from here on.
                string receipt = text;
                text = string.Empty;

                // The "Received By" line names CreatedBy, and it is printed only when the bill
                // carries a staff signature.
                if (!string.IsNullOrEmpty(bill.StaffSignature))
                {
                    text = text + "Received By: " + bill.CreatedBy + "\n";
                }

                text += "\n";

                if (!string.IsNullOrEmpty(_footerLine1))
                {
                    text += "\x001b" + "a" + "\x0000";
                    text += "\x001b" + "E" + "\x0000"; // Bold command Off
                    text += _footerLine1.Trim() + "\n";
                }
                if (!string.IsNullOrEmpty(_footerLine2))
                {
                    text += "\x001b" + "a" + "\x0000";
                    text += "\x001b" + "E" + "\x0000"; // Bold command Off
                    text += _footerLine2.Trim() + "\n";
                }
                // Unless the stored ActivationKey setting matches the expected value, a centered
                // demo-mode notice is added to the footer.
                if (!Data.GetAppSetting("ActivationKey", "").Equals("0233"))
                {
                    text += "\n";
                    text += "\x001b" + "a" + "\x0001" + "SOFTWARE IS ON DEMO MODE" + "\n";
                }

                text += "\n";
                // Adds FeedBottom lines of spaces at full width; with the default of 2, that is
                // two blank rows of 48 spaces.
                for (int i = 1; i <= _feedBottom; i++)
                {
                    text += PrintCharacters(" ", charactersPerLine);
                }
                // The body and footer go to the service as separate arguments, together with both
                // image byte arrays and the payer name.
                await DependencyService.Get<IBlueToothService>().Print(_printerId, receipt, text, signature, staffSignature, bill.PayerName);
                return true;
            }
            catch (Exception ex)
            {
                // Any failure while totalling, decoding images or printing is shown to the user as
                // an alert, and the method returns false instead of throwing.
                await pageDialogService.DisplayAlertAsync("Error", ex.Message, "Ok");
                return false;
            }
        }

        /// <summary>
        /// Repeats the string the given number of times and ends with a newline. A count of zero or
        /// less yields just "\n".
        /// </summary>
        public string PrintCharacters(string character, int characters)
        {
            string toReturn = "";
            for (int i = 1; i <= characters; i++)
            {
                toReturn += character;
            }
            return toReturn + "\n";
        }

        /// <summary>
        /// Pads the label to 12 characters, then writes " : " and the value. maxCharacters does not
        /// take part, and a label of 12 characters or more is kept whole. For example, ("Date",
        /// "05-01-2024") gives "Date         : 05-01-2024".
        /// </summary>
        public string PrintSummary(string header, string value, int maxCharacters)
        {
            if (!string.IsNullOrEmpty(header))
            {
                // Payment types Cheque and D.D get " No" appended, so "Cheque" becomes "Cheque No"
                // before padding.
                if (header.Equals("Cheque") || header.Equals("D.D"))
                {
                    header = header + " No";
                }
            }

            var nText = header.PadRight(12) + " : " + value;
            return nText + "\n";
        }

        /// <summary>
        /// Lays out quantity padded to 4, product, a space and amount right-aligned in 7, then pads
        /// or splits the product so the line fits maxCharacters. With width 20, quantity "2",
        /// product "Flour" and amount "50.00", the length is 4+5+1+7=17, so the product is padded
        /// by 3 to reach 20.
        /// </summary>
        public string PrintItem(string quantity, string product, string amount, int maxCharacters)
        {
            product = product.Trim();
            var nText = quantity.PadRight(4) + product + " " + amount.PadLeft(7);
            if (nText.Length < maxCharacters)
            {
                var diffrence = maxCharacters - nText.Length;
                nText = quantity.PadRight(4) + product.PadRight(diffrence + product.Length) + " " + amount.PadLeft(7);
                return nText.Replace("\r", "").Replace("\n", "") + "\n";
            }
            else if (nText.Length > maxCharacters)
            {
                // Product "Wheat Flour Bag" at width 20 is 27 long, so 7 characters are cut.
                // "Wheat Fl" stays on this line, and "our Bag" recurses with empty quantity and
                // amount, giving an indented padded continuation line.
                var diffrence = nText.Length - maxCharacters;
                nText = quantity.PadRight(4) + product.Substring(0, Math.Abs(product.Length - diffrence)) + " " + amount.PadLeft(7);
                return nText.Replace("\r", "").Replace("\n", "") + "\n" + PrintItem("", product.Substring(Math.Abs(product.Length - diffrence)), "", maxCharacters);
            }

            return nText.Replace("\r", "").Replace("\n", "") + "\n";
        }
        /// <summary>
        /// Same fitting as PrintItem, but the product comes first and the quantity is right-aligned
        /// in 4 columns. An empty quantity drops that column entirely.
        /// </summary>
        public string PrintItemQty(string quantity, string product, string amount, int maxCharacters)
        {
            product = product.Trim();
            var nText = product + (quantity.Length > 0 ? quantity.PadLeft(4) : "") + " " + amount.PadLeft(7);
            if (nText.Length < maxCharacters)
            {
                var diffrence = maxCharacters - nText.Length;

                nText = product.PadRight(diffrence + product.Length) + (quantity.Length > 0 ? quantity.PadLeft(4) : "") + " " + amount.PadLeft(7);
                return nText.Replace("\r", "").Replace("\n", "") + "\n";
            }
            else if (nText.Length > maxCharacters)
            {
                var diffrence = nText.Length - maxCharacters;

                nText = product.Substring(0, Math.Abs(product.Length - diffrence)) + (quantity.Length > 0 ? quantity.PadLeft(4) : "") + " " + amount.PadLeft(7);
                // Overflow continues through PrintItem, not this method, so the continuation line
                // starts with a four-space quantity indent.
                return nText.Replace("\r", "").Replace("\n", "") + "\n" + PrintItem("", product.Substring(Math.Abs(product.Length - diffrence)), "", maxCharacters);
            }

            return nText.Replace("\r", "").Replace("\n", "") + "\n";
        }

        public void ShowHideLoader(bool showLoader, string message = null)
        {
            if (showLoader)
            {
                // Shows a modal loading overlay with a black mask, using "Please wait..." when no
                // message is given. The overlay stays until this method is called with false.
                UserDialogs.Instance.ShowLoading(string.IsNullOrEmpty(message) ? "Please wait..." : message, MaskType.Black);
            }
            else
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Returns the gateway's reply text, a network or status message, or the exception text; it
        /// never throws.
        /// </summary>
        public async Task<string> SendSMS(BillReceipt bill)
        {
            try
            {
                string retMessage = "";

                // The username default is not empty, so this branch runs unless the setting has
                // been stored as an empty string.
                if (!string.IsNullOrEmpty(Data.GetAppSetting("SMSAPIUsername", "YOUR_SMS_API_USERNAME")))
                {
                    var admin = Data.GetAppSetting("DefaultAdminRecipient", "920000000001,920000000002");

                    if (Data.GetAppSetting("SMSBulk", "No").Equals("Yes"))
                    {
                        // An 11-character contact number drops its first character and gets 92 in
                        // front, so "01234567890" becomes "921234567890". The number is then
                        // appended to the comma-separated admin list.
                        if (!string.IsNullOrEmpty(bill.ContactNumber) && bill.ContactNumber.Length == 11)
                        {
                            admin = admin + ",92" + bill.ContactNumber.Substring(1);
                        }

                        // In bulk mode, a single request carries every recipient as one
                        // comma-separated mobile parameter.
                        retMessage = await Send(bill, admin);
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(bill.ContactNumber) && bill.ContactNumber.Length == 11)
                        {
                            admin = admin + ",92" + bill.ContactNumber.Substring(1);
                        }

                        // Otherwise, each number gets its own request in sequence, and only the
                        // result of the last one is returned.
                        var phoneNumbers = admin.Split(',');

                        foreach (var phone in phoneNumbers)
                        {
                            retMessage = await Send(bill, phone);
                        }
                    }
                    return retMessage;
                }
                else
                {
                    return "sent";
                }
            }
            catch (Exception ex)
            {
                return "Unable to send sms (error message: " + ex.Message + ")";
            }
        }

        private async Task<string> Send(BillReceipt bill, string to)
        {
            // Fills the SMS body template by replacing placeholders. @amount becomes each payment
            // as "Type Rs.N" with no decimals, joined by commas, such as "Cash Rs.500,Cheque
            // Rs.1000".
            var messageText = Data.GetAppSetting("SMSBody", "Elmefen Flour Mills" + Environment.NewLine + "Invoice @sno" + Environment.NewLine + "Your payment @amount has been received by @staff on @date." + Environment.NewLine + "Thank you");
            messageText = messageText.Replace("@amount", string.Join(",", bill.Payments.Select(d => d.PaymentType + " Rs." + $"{d.Amount:0}")));
            messageText = messageText.Replace("@staff", bill.CreatedBy);
            messageText = messageText.Replace("@sno", bill.BillNumber);
            messageText = messageText.Replace("@party", bill.Party);
            messageText = messageText.Replace("@payer", bill.PayerName);
            messageText = messageText.Replace("@newBillNumber", bill.NewBillNumber);
            messageText = messageText.Replace("@ref", bill.Ref);
            messageText = messageText.Replace("@billDate", bill.BillDate.ToString("dd/MM/yyyy"));
            // @date uses the creation time with a 12-hour clock, while @billDate uses BillDate and
            // shows only the day.
            messageText = messageText.Replace("@date", bill.CreatedOn.ToString("dd/MM/yyyy hh:mm tt"));

            // Builds a GET query from the stored URL, credentials, recipient and mask. Only the
            // message text is URL-escaped, and the other values are appended as stored.
            var url = Data.GetAppSetting("SMSAPIUrl", "http://api.m4sms.com/api/sendsms") + "?id=" + Data.GetAppSetting("SMSAPIUsername", "YOUR_SMS_API_USERNAME") + "&pass=" + Data.GetAppSetting("SMSAPIPassword", "YOUR_SMS_API_PASSWORD") +
                "&mobile=" + to + "&brandname=" + Data.GetAppSetting("SMSMask", "Elmefen F-M") + "&msg=" + Uri.EscapeDataString(messageText) + "&language=English";
            string retMessage = "";

            using (var client = new HttpClient())
            {
                var uri = new Uri(url);
                HttpResponseMessage response = await client.GetAsync(uri);

                // A success status is expected to carry JSON with a Response field, and that
                // field's value is returned as is.
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    var retData = JsonConvert.DeserializeObject<SMSResponse>(content);
                    retMessage = retData.Response;
                }
                else if (response.StatusCode == HttpStatusCode.RequestTimeout || response.StatusCode == HttpStatusCode.GatewayTimeout)
                {
                    // A request or gateway timeout status is reported as a connectivity problem,
                    // and any other failure reports its status code name.
                    retMessage = "Unable to send sms please check your internet connection.";
                }
                else
                {
                    retMessage = "Unable to send sms (error code :" + response.StatusCode.ToString() + ")";
                }
            }

            return retMessage;
        }
    }
}
