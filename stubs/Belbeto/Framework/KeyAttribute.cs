// Stand-in for the Belbeto platform's Belbeto.Framework.KeyAttribute: marks the key property of an ORM object.
using System;

namespace Belbeto.Framework
{
    [AttributeUsage(AttributeTargets.Property)]
    public class KeyAttribute : Attribute
    {
    }
}
