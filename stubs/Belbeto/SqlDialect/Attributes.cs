// Stand-in for the Belbeto platform's ORM markers (Belbeto.SqlDialect, Belbeto.Framework): a mapped object, its table, its key and the
// properties that are not written.
using System;

namespace Belbeto.SqlDialect
{
    public interface IObj
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class WriteAttribute : Attribute
    {
        public WriteAttribute(bool write)
        {
            Write = write;
        }

        public bool Write { get; private set; }
    }
}

// Table and Key stand in Belbeto.Framework: every mapped class imports it, some import nothing else.
namespace Belbeto.Framework
{
    [AttributeUsage(AttributeTargets.Class)]
    public class TableAttribute : Attribute
    {
        public TableAttribute(string tableName)
        {
            Name = tableName;
        }

        public string Name { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class KeyAttribute : Attribute
    {
    }
}
