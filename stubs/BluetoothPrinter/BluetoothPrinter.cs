// Stand-in for a device: the Bluetooth receipt printers paired with the phone, which the Android head
// drives. The host sets the paired printers' names and a folder; what a printer's paper would show is
// appended to <folder>/<printer>.txt.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Elmefen.Services;

namespace BluetoothPrinter
{
    public class BluetoothPrinter : IBlueToothService
    {
        public List<string> Paired { get; } = new List<string>();

        public string Folder { get; set; }

        public IList<string> GetDeviceList()
        {
            return new List<string>(Paired);
        }

        public Task Print(string deviceName, string text)
        {
            File.AppendAllText(PaperOf(deviceName), text);
            return Task.CompletedTask;
        }

        /// <summary>Prints the receipt, a line for each image, the payer's name, then the footer.</summary>
        public Task Print(string deviceName, string receipt, string footer, byte[] signature, byte[] staffSignature, string payerName)
        {
            var paper = new StringBuilder(receipt);
            foreach (var image in new[] { signature, staffSignature })
            {
                if (image != null)
                {
                    paper.Append("[image: ").Append(image.Length).Append(" bytes]\n");
                }
            }
            paper.Append(payerName).Append('\n').Append(footer);
            return Print(deviceName, paper.ToString());
        }

        public byte[] LoadImage(string base64Img)
        {
            return Convert.FromBase64String(base64Img);
        }

        private string PaperOf(string deviceName)
        {
            if (string.IsNullOrEmpty(deviceName) || !Paired.Contains(deviceName))
            {
                throw new IOException($"Unable to connect to printer '{deviceName}'.");
            }
            return Path.Combine(Folder, deviceName + ".txt");
        }
    }
}
