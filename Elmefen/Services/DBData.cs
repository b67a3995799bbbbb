/*
 * Keeps the app's bills, payments, staff and key-value settings in one SQLite file through a
 * single synchronous connection that the constructor opens. A bill's payments sit in their own
 * table, linked by BillReceiptId, so the bill methods always work on both tables together. The
 * methods that return tasks finish all their work before returning a completed task, so a SQLite
 * error reaches the caller as a thrown exception, not through the task.
 */
using Elmefen.Models;
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Elmefen.Services
{
    /// <summary>
    /// The app's store: bills with their payments, staff and settings, in Elmefen.db3.
    /// </summary>
    public class DBData : IDataStore<BillReceipt>
    {
        private readonly SQLiteConnection db;

        public DBData()
        {
            // The tests open this same path to empty the tables, so the two must stay in step.
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Elmefen.db3");
            db = new SQLiteConnection(path);
            // CreateTable makes each table only when it is missing, so opening an existing file
            // keeps its rows.
            db.CreateTable<BillReceipt>();
            db.CreateTable<BillPayment>();
            db.CreateTable<Staff>();
            db.CreateTable<AppSetting>();
        }

        public string GetAppSetting(string key, string defaultValue = "")
        {
            // A stored empty value is returned as it is; defaultValue is used only when no row has
            // the key.
            var setting = db.Table<AppSetting>().FirstOrDefault(s => s.Key == key);
            return setting == null ? defaultValue : setting.Value;
        }

        /// <summary>
        /// Inserts a row for a new key; where several rows share one key, only the first one found
        /// is updated.
        /// </summary>
        public void UpdateSetting(string key, string value = "")
        {
            var setting = db.Table<AppSetting>().FirstOrDefault(s => s.Key == key);
            if (setting == null)
            {
                db.Insert(new AppSetting { Key = key, Value = value });
            }
            else
            {
                setting.Value = value;
                db.Update(setting);
            }
        }

        /// <summary>
        /// Only the settings are removed; bills, payments and staff stay. The result is always
        /// true.
        /// </summary>
        public bool Reset()
        {
            db.DeleteAll<AppSetting>();
            return true;
        }

        /// <summary>
        /// Inserts the bill, numbers it with the "Prefix" setting and its Id, and stores its payments.
        /// </summary>
        public Task<bool> AddItemAsync(BillReceipt item)
        {
            db.Insert(item);
            // Built after the insert because it needs item.Id: a Prefix of INV- and an Id of 7
            // give INV-7. The update that follows stores the number and the payments.
            item.BillNumber = GetAppSetting("Prefix") + item.Id;
            return UpdateItemAsync(item);
        }

        public Task<bool> UpdateItemAsync(BillReceipt item, List<BillPayment> deletedItems = null)
        {
            // item.Payments must not be null, since it is enumerated. Each payment is tied to this
            // bill before it is written, and an Id of 0 marks a payment never stored, so that one
            // is inserted.
            db.Update(item);
            foreach (var payment in item.Payments)
            {
                payment.BillReceiptId = item.Id;
                if (payment.Id == 0)
                    db.Insert(payment);
                else
                    db.Update(payment);
            }
            // A null deletedItems deletes nothing; these payments are removed by Id alone.
            foreach (var payment in deletedItems ?? new List<BillPayment>())
            {
                db.Delete<BillPayment>(payment.Id);
            }
            return Task.FromResult(true);
        }

        public Task<bool> DeleteItemAsync(string id)
        {
            // int.Parse throws FormatException on an id that is not a number.
            var billId = int.Parse(id);
            // The payments go first, so no payment is left pointing to a deleted bill.
            db.Table<BillPayment>().Delete(p => p.BillReceiptId == billId);
            db.Delete<BillReceipt>(billId);
            return Task.FromResult(true);
        }

        public BillReceipt GetItem(string id)
        {
            var item = db.Find<BillReceipt>(int.Parse(id));
            // Find gives null for an unknown id, and then null is returned with no payments
            // loaded.
            if (item != null)
            {
                item.Payments = db.Table<BillPayment>().Where(p => p.BillReceiptId == item.Id).ToList();
            }
            return item;
        }

        /// <summary>
        /// The bills dated from startDate's day to endDate's day, and, where term is not empty, whose
        /// Ref or Party holds it, whatever the case.
        /// </summary>
        public Task<IEnumerable<BillReceipt>> GetItemsAsync(DateTime startDate, DateTime endDate, string term)
        {
            var from = startDate.Date;
            // The range is half-open over whole days: a start at 15:00 on day D and an end at
            // 09:00 on day D+2 give D 00:00 up to D+3 00:00, so all of the last day counts.
            var to = endDate.Date.AddDays(1);
            var query = db.Table<BillReceipt>().Where(b => b.BillDate >= from && b.BillDate < to);
            if (!string.IsNullOrEmpty(term))
            {
                // Lowering both sides makes the match ignore case: the term ali finds a Party of
                // Ali Traders.
                query = query.Where(b => b.Ref.ToLower().Contains(term.ToLower()) || b.Party.ToLower().Contains(term.ToLower()));
            }
            return Task.FromResult<IEnumerable<BillReceipt>>(query.ToList());
        }

        public Task<bool> AddStaffAsync(Staff staff)
        {
            db.Insert(staff);
            return Task.FromResult(true);
        }

        public Task<bool> UpdateStaff(Staff staff)
        {
            db.Update(staff);
            return Task.FromResult(true);
        }

        public Task<bool> DeleteStaffAsync(string id)
        {
            db.Delete<Staff>(int.Parse(id));
            return Task.FromResult(true);
        }

        public Staff GetStaff(string id)
        {
            return db.Find<Staff>(int.Parse(id));
        }

        public Task<IEnumerable<Staff>> GetStaffAsync()
        {
            return Task.FromResult<IEnumerable<Staff>>(db.Table<Staff>().ToList());
        }

        public Staff LoginUser(string username, string password)
        {
            // Username and password must match exactly and the staff must be active; otherwise the
            // result is null.
            return db.Table<Staff>().FirstOrDefault(s => s.Username == username && s.Password == password && s.Active);
        }
    }
}
