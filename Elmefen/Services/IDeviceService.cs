/*
 * Device-level operations for callers: printing a bill receipt, sending its SMS notice, and
 * toggling a loading overlay.
 */
using Elmefen.Models;
using System.Threading.Tasks;

namespace Elmefen.Services
{
    public interface IDeviceService
    {
        Task<bool> PrintReceipt(BillReceipt bill, string billType, bool highPriority = false);

        Task<string> SendSMS(BillReceipt bill);

        void ShowHideLoader(bool showLoader, string message = null);
    }
}
