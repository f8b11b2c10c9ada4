/*
 * Copies column values from a DataRow into an object's properties by reflection. Only properties
 * tagged with PropertyTypeAttributes whose source is DatabaseField are filled, and each is read
 * from the column with the same name as the property. The value is then converted by the
 * property's declared type.
 */
#region

using System;
using System.Data;
using System.Reflection;

#endregion

namespace EDPortal.BLL
{
    public class DataDapper
    {
        /// <summary>
        /// 用数据行填充对象属性
        /// </summary>
        public static void FillObj(DataRow row, object obj, Type objType)
        {
            // Properties come from objType, not from obj.GetType(), so the caller decides which
            // type's properties are matched.
            PropertyInfo[] properties = objType.GetProperties();
            foreach (PropertyInfo property in properties)
            {
                var attribute = Attribute.GetCustomAttribute(property, typeof(PropertyTypeAttributes)) as PropertyTypeAttributes;
                if (attribute == null)
                {
                    continue;
                }
                if (attribute.PropertySource != PropertyType.DatabaseField)
                {
                    continue;
                }
                // The DataRow indexer throws ArgumentException when no column has this property's
                // name, which stops the fill for the rest of the properties.
                object value = row[property.Name];
                // The switch is on the full type name, so nullable types such as int? do not match
                // "System.Int32". They fall through to the default branch.
                switch (property.PropertyType.ToString())
                {
                    case "System.Int32":
                        // In the typed branches a DBNull column is skipped, leaving the property
                        // at whatever value it already had.
                        if (value != DBNull.Value)
                        {
                            property.SetValue(obj, Convert.ToInt32(value), null);
                        }
                        break;
                    case "System.Double":
                        if (value != DBNull.Value)
                        {
                            property.SetValue(obj, Convert.ToDouble(value), null);
                        }
                        break;
                    case "System.DateTime":
                        if (value != DBNull.Value)
                        {
                            property.SetValue(obj, Convert.ToDateTime(value), null);
                        }
                        break;
                    case "System.Guid":
                        if (value != DBNull.Value)
                        {
                            // The Guid is parsed from the value's string form, so both Guid
                            // columns and text columns holding a Guid work.
                            property.SetValue(obj, new Guid(value.ToString()), null);
                        }
                        break;
                    case "System.Decimal":
                        if (value != DBNull.Value)
                        {
                            // The decimal goes through ToString and Convert.ToDecimal(string), so
                            // parsing uses the current culture's number format.
                            property.SetValue(obj, Convert.ToDecimal(value.ToString()), null);
                        }
                        break;
                    default:
                        // This test is true for string and object properties. DBNull.ToString() is
                        // an empty string, so a null column yields "" rather than null.
                        if (property.PropertyType.IsAssignableFrom(typeof(string)))
                        {
                            property.SetValue(obj, value.ToString(), null);
                        }
                        else if (value != DBNull.Value)
                        {
                            // Nullable types convert to their underlying type. For example, an
                            // int? property and a long column value 5 give ChangeType(5, Int32).
                            Type targetType = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                            property.SetValue(obj, Convert.ChangeType(value, targetType), null);
                        }
                        break;
                }
            }
        }
    }
}
