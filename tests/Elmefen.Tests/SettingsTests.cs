/*
 * Checks the settings page: it loads stored values and defaults, saves changes that shape the next
 * printed receipt, resets to defaults, finds paired printers and test-prints. Reprint walks from
 * the payments list to a bill, answers the reprint prompt with the office copy and returns what
 * Printer1 printed, so the printer setting must be Printer1 before it is called.
 */
using System.IO;
using Elmefen.Models;
using Elmefen.ViewModels;
using Phone;
using Xunit;

namespace Elmefen.Tests
{
    public class SettingsTests : AppTest
    {
        private SettingsPageViewModel OpenSettings()
        {
            SignInAsSuperadmin();
            Menu(m => m.SettingsCommand);
            return ViewModel<SettingsPageViewModel>();
        }

        /// <summary>Reprints the bill's office copy from the list and gives back what the printer printed.</summary>
        private string Reprint(BillReceipt bill)
        {
            Menu(m => m.PaymentsCommand);
            ViewModel<ItemsViewModel>().ItemTapped.Execute(bill);
            Host.Answers.Enqueue("Mill Copy");
            ViewModel<NewItemViewModel>().RePrintCommand.Execute(null);
            var path = Path.Combine(Host.Printer.Folder, "Printer1.txt");
            // Printing can finish after the command returns, so this waits until the file exists.
            return WaitFor(() => File.Exists(path) ? File.ReadAllText(path) : null);
        }

        [Fact]
        public void SavedSettingsShapeTheNextReceipt()
        {
            // The bill is stored before settings open so the payments list can offer it for
            // reprinting.
            var bill = new BillReceipt { Party = "Party", Signature = "AAAA" };
            Data.AddItemAsync(bill);
            var settings = OpenSettings();
            // Before anything is saved the page shows 48 characters per line and bulk SMS off.
            Assert.Equal(("48", "No"), (settings.CharactersPerLine, settings.SMSBulk));

            settings.Printer = "Printer1";
            settings.PrintTitle = "Elmefen Flour Mills";
            settings.AddressLine1 = "Mill Road";
            // The divider follows this width: exactly 32 dashes, never 33, as the checks below
            // show.
            settings.CharactersPerLine = "32";
            settings.SaveCommand.Execute(null);
            WaitForDialog("Success");

            var paper = Reprint(bill);
            Assert.Contains("Elmefen Flour Mills\nMill Road\n", paper);
            Assert.Contains("\n" + new string('-', 32) + "\n", paper);
            Assert.DoesNotContain(new string('-', 33), paper);
        }

        [Fact]
        public void ResetBringsBackTheDefaults()
        {
            var bill = new BillReceipt { Party = "Party", Signature = "AAAA" };
            Data.AddItemAsync(bill);
            Data.UpdateSetting("PrintTitle", "Old Title");
            Data.UpdateSetting("CharactersPerLine", "32");
            var settings = OpenSettings();
            Assert.Equal("Old Title", settings.PrintTitle);

            settings.ResetCommand.Execute(null);

            // Reset fills the defaults at once: empty title, 48 characters and the default SMS
            // mask.
            Assert.Equal(("", "48", "Elmefen F-M"), (settings.PrintTitle, settings.CharactersPerLine, settings.SMSMask));
            // Reprint uses Printer1, so that setting is stored directly after the reset.
            Data.UpdateSetting("Printer", "Printer1");
            var paper = Reprint(bill);
            // The reprint no longer carries the old title, so the reset values were stored, not
            // just shown.
            Assert.DoesNotContain("Old Title", paper);
            Assert.Contains(new string('-', 48) + "\n", paper);
        }

        [Fact]
        public void FindListsThePairedPrintersAndTestPrintsOnTheChosenOne()
        {
            var settings = OpenSettings();

            // Find fills DeviceList; the first test print runs with no printer chosen and ends in
            // an error, the second prints on Printer2.
            settings.FindCommand.Execute(null);
            settings.TestCommand.Execute(null);
            settings.Printer = "Printer2";
            settings.TestCommand.Execute(null);

            Assert.Equal(new[] { "Printer1", "Printer2" }, settings.DeviceList);
            Assert.Contains("Unable to connect to printer", WaitForDialog("Error").Message);
            Assert.StartsWith("Test print", File.ReadAllText(Path.Combine(Host.Printer.Folder, "Printer2.txt")));
        }
    }
}
