/*
 * Holds one Staff instance in static state shared across the process.
 */
namespace Elmefen.Models
{
    public static class GlobalData
    {
        public static Staff Staff { get; set; }
    }
}
