/*
 * Contract for the platform Bluetooth printer service. It lists devices, prints plain text or a
 * receipt with signature images, and decodes base64 images to bytes.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Elmefen.Services
{
    public interface IBlueToothService
    {
        IList<string> GetDeviceList();
        Task Print(string deviceName, string text);
        Task Print(string deviceName, string receipt, string footer, byte[] signature, byte[] staffSignature, string payerName);

        byte[] LoadImage(string base64Img);
    }
}
