/*
 * SQLite table row that stores one named setting as a string key and string value.
 */
using SQLite;
namespace Elmefen.Models
{
    public class AppSetting
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Key { set; get; }
        public string Value { set; get; }
    }
}
