// Stand-in for the SQLiteNetExtensions package, which no registry here serves: only the relationship
// attributes that the models carry. They derive from sqlite-net's IgnoreAttribute, so sqlite-net maps
// no column for them; the app's DBData stores and loads the related rows itself.
using SQLite;

namespace SQLiteNetExtensions.Attributes
{
    public enum CascadeOperation
    {
        All
    }

    public class OneToManyAttribute : IgnoreAttribute
    {
        public CascadeOperation CascadeOperations { get; set; }
    }

    public class ManyToOneAttribute : IgnoreAttribute
    {
    }
}
