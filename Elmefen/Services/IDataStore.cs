using Elmefen.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Elmefen.Services
{
    public interface IDataStore<T>
    {
        Task<bool> AddItemAsync(T item);
        Task<bool> UpdateItemAsync(T item, List<BillPayment> DeletedItem = null);
        Task<bool> DeleteItemAsync(string id);
        T GetItemAsync(string id);
        Task<IEnumerable<T>> GetItemsAsync(DateTime startDate, DateTime endDate, string term);
        string GetAppSetting(string key, string defaultValue = "");
        void UpdateSetting(string key, string defaultValue = "");
        Task<bool> DeleteStaffAsync(string id);
        bool Reset();
        Staff GetStaffAsync(string id);
        Staff LoginUser(string username, string password);
        Task<IEnumerable<Staff>> GetStaffAsync();
        Task<bool> UpdateStaff(Staff staff);
        Task<bool> AddStaffAsync(Staff staff);
    }
}
