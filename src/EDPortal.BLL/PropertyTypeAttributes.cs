/*
 * Attribute that tags a property with a PropertyType. DataDapper.FillObj fills only properties
 * tagged with DatabaseField.
 */
#region

using System;

#endregion

namespace EDPortal.BLL
{
    public class PropertyTypeAttributes : Attribute
    {
        private PropertyType type;

        public PropertyTypeAttributes(PropertyType type)
        {
            this.type = type;
        }

        public PropertyType PropertySource
        {
            get { return type; }
        }
    }
}
