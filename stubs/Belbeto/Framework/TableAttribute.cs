// Stand-in for the Belbeto platform's Belbeto.Framework.TableAttribute: the table an ORM object is stored in.
using System;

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
}
