/*
 * Storage contract that DeviceService resolves with BillReceipt as T. Besides adding, updating,
 * deleting and fetching items and searching them by date range and term, it covers key/value app
 * settings, staff accounts, login and a reset.
 */
using Elmefen.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Elmefen.Services
{
    public interface IDataStore<T>
    {
        Task<bool> AddItemAsync(T item);
        /// <summary>
        /// deletedItems carries payment lines taken off the bill, so the store can remove them
        /// alongside the update.
        /// </summary>
        Task<bool> UpdateItemAsync(T item, List<BillPayment> deletedItems = null);
        Task<bool> DeleteItemAsync(string id);
        T GetItem(string id);
        Task<IEnumerable<T>> GetItemsAsync(DateTime startDate, DateTime endDate, string term);
        string GetAppSetting(string key, string defaultValue = "");
        void UpdateSetting(string key, string value = "");
        Task<bool> DeleteStaffAsync(string id);
        bool Reset();
        Staff GetStaff(string id);
        Staff LoginUser(string username, string password);
        Task<IEnumerable<Staff>> GetStaffAsync();
        Task<bool> UpdateStaff(Staff staff);
        Task<bool> AddStaffAsync(Staff staff);
    }
}
