// Stand-in for the Belbeto platform's ORM markers (Belbeto.SqlDialect): a mapped object and the properties that are not
// written (its table and key are Belbeto.Framework's TableAttribute and KeyAttribute).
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
