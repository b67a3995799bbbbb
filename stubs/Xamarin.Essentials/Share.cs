// Stand-in for the phone's share sheet of the Xamarin.Essentials package, whose netstandard build throws
// off the phone. The host references this assembly (same name, version 1.0.0.0) in place of the real one;
// the app builds against the real package. Each member sits on the type that declares it there. The
// sheet is not shown: it keeps the last request it was handed.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Share
    {
        public static ShareFileRequest LastRequest { get; set; }

        public static Task RequestAsync(ShareFileRequest request)
        {
            LastRequest = request;
            return Task.CompletedTask;
        }
    }

    public abstract class ShareRequestBase
    {
        public string Title { get; set; }
    }

    public class ShareFileRequest : ShareRequestBase
    {
        public ShareFile File { get; set; }
    }

    public class ShareFile
    {
        public ShareFile(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }
    }
}
