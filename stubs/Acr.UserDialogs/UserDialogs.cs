// Stand-in for the Acr.UserDialogs package, which no registry here serves: only the loading overlay
// that the app calls. Nothing is drawn; the overlay keeps the message it shows, null once hidden.
namespace Acr.UserDialogs
{
    public enum MaskType
    {
        Black
    }

    public static class UserDialogs
    {
        public static UserDialogsImpl Instance { get; } = new UserDialogsImpl();
    }

    public class UserDialogsImpl
    {
        public string LoadingMessage { get; private set; }

        public void ShowLoading(string title, MaskType maskType)
        {
            LoadingMessage = title;
        }

        public void HideLoading()
        {
            LoadingMessage = null;
        }
    }
}
