/*
 * Class-only attribute holding the module name that DALFactory.GetDALType appends to the
 * data-access namespace to find the class to create.
 */
#region

using System;

#endregion

namespace EDPortal.BLL
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ModuleAttribute : Attribute
    {
        public ModuleAttribute(string ModuleName)
        {
            Name = ModuleName;
        }

        public string Name { get; private set; }
    }
}
