/*
 * Subclass of the Xamarin.Forms Entry that adds no members.
 */
using Xamarin.Forms;

namespace Elmefen.CustomRenderer
{
    public class CustomEntry : Entry
    {
        public CustomEntry()
        {
        }
    }
}
