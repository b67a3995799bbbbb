using System.Collections.Generic;
using System.Threading.Tasks;

namespace Elmefen.Services
{
    public interface IBlueToothService
    {
        IList<string> GetDeviceList();
        Task Print(string deviceName, string text);
        Task Print(string deviceName, string text1, string text2, byte[] buffer, byte[] datas2, string payerName);

        byte[] LoadImage(string base64Img);
    }
}
