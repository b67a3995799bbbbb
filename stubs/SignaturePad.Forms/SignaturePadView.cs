// Stand-in for the Xamarin.Controls.SignaturePad.Forms package, which no registry here serves: a Forms
// view in place of the native pad. Points holds what was drawn; the image is bytes computed from them.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SignaturePad.Forms
{
    public enum SignatureImageFormat
    {
        Png,
        Jpeg
    }

    public class SignaturePadView : View
    {
        public static readonly BindableProperty StrokeColorProperty =
            BindableProperty.Create(nameof(StrokeColor), typeof(Color), typeof(SignaturePadView), Color.Black);

        public Color StrokeColor
        {
            get => (Color)GetValue(StrokeColorProperty);
            set => SetValue(StrokeColorProperty, value);
        }

        public IEnumerable<Point> Points { get; set; } = new Point[0];

        public bool IsBlank => !Points.Any();

        public Task<Stream> GetImageStreamAsync(SignatureImageFormat format)
        {
            if (IsBlank)
            {
                return Task.FromResult<Stream>(null);
            }
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write(format.ToString());
            writer.Write(StrokeColor.ToHex());
            foreach (var point in Points)
            {
                writer.Write((float)point.X);
                writer.Write((float)point.Y);
            }
            writer.Flush();
            stream.Position = 0;
            return Task.FromResult<Stream>(stream);
        }
    }
}
