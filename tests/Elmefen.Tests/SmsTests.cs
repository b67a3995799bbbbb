/*
 * Checks the SMS sent after a bill is saved, through the Gateway fake: Requests counts calls made
 * to it and Outbox holds every message accepted. Outbox is read under its own lock, the same
 * object sending may lock, so the reads see a settled list.
 */
using System;
using System.Linq;
using Xunit;

namespace Elmefen.Tests
{
    public class SmsTests : AppTest
    {
        [Fact]
        public void NewBillTextsTheAdminsAndThePayer()
        {
            // Requests is compared against this baseline, not against zero.
            var before = Gateway.Requests;

            var stored = SaveNewBill(SignInAsSuperadmin(), "Party", 500, 20);

            var newLine = Environment.NewLine;
            lock (Gateway.Outbox)
            {
                // Two admin numbers come first, then the payer; the payer's 03001234567 is sent as
                // 923001234567.
                Assert.Equal(new[] { "920000000001", "920000000002", "923001234567" }, Gateway.Outbox.Select(m => m.Mobile));
                // Payments are joined as "Type Rs.amount" with commas and no decimals, and the
                // time uses a 12-hour clock with AM/PM.
                Assert.All(Gateway.Outbox, m => Assert.Equal(
                    $"Elmefen Flour Mills{newLine}Invoice {stored.BillNumber}{newLine}Your payment Cash Rs.500,Cash Rs.20 has been received by Super Admin on {stored.CreatedOn:dd/MM/yyyy hh:mm tt}.{newLine}Thank you",
                    m.Text));
                Assert.Equal("Elmefen F-M", Gateway.Outbox[0].BrandName);
            }
            // Without bulk each number costs one request, so three in all.
            Assert.Equal(before + 3, Gateway.Requests);
            Assert.Empty(Dialogs("SMS Alert"));
        }

        [Fact]
        public void BulkSendsOneRequestForAllTheNumbers()
        {
            // With bulk on, all three messages go in a single request.
            Data.UpdateSetting("SMSBulk", "Yes");
            var before = Gateway.Requests;

            SaveNewBill(SignInAsSuperadmin(), "Party", 500);

            Assert.Equal(before + 1, Gateway.Requests);
            lock (Gateway.Outbox)
                Assert.Equal(3, Gateway.Outbox.Count);
        }

        [Fact]
        public void WrongPasswordShowsTheGatewaysAnswerAndKeepsTheBill()
        {
            // The gateway refuses the password; its reply is shown as an SMS alert while the bill
            // stays saved and nothing is queued.
            Data.UpdateSetting("SMSAPIPassword", "wrong");

            var stored = SaveNewBill(SignInAsSuperadmin(), "Party", 500);

            Assert.Equal("Invalid username or password", Dialogs("SMS Alert").First().Message);
            Assert.Equal("Party", stored.Party);
            lock (Gateway.Outbox)
                Assert.Empty(Gateway.Outbox);
        }

        [Fact]
        public void EmptyUsernameSendsNothing()
        {
            // An empty username skips sending entirely: no request and no alert.
            Data.UpdateSetting("SMSAPIUsername", "");
            var before = Gateway.Requests;

            SaveNewBill(SignInAsSuperadmin(), "Party", 500);

            Assert.Equal(before, Gateway.Requests);
            Assert.Empty(Dialogs("SMS Alert"));
        }
    }
}
