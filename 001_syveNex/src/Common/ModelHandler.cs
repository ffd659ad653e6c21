/*
 * Maps each DataTable row to a new T by reflection. Writable public instance properties whose
 * names match a column receive that column's value, converted to the property's type. Every other
 * property keeps whatever T's parameterless constructor set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace Common
{
    /// <summary>
    /// DataTable转实体列表：按列名填充同名的可写属性
    /// </summary>
    public class ModelHandler<T> where T : new()
    {
        /// <summary>
        /// 每行一个T。列名与属性名不区分大小写；DBNull和无法转换的值保留属性的默认值
        /// </summary>
        public List<T> FillModel(DataTable dt)
        {
            List<T> list = new List<T>();
            PropertyInfo[] properties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (DataRow row in dt.Rows)
            {
                T model = new T();
                foreach (PropertyInfo property in properties)
                {
                    if (!property.CanWrite || !dt.Columns.Contains(property.Name))
                    {
                        continue;
                    }
                    object value = row[property.Name];
                    if (value == DBNull.Value)
                    {
                        continue;
                    }
                    // Nullable properties are converted to their underlying type, because
                    // Convert.ChangeType cannot target Nullable<T>. For example, an int? property
                    // with the column value 30L receives 30.
                    Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                    try
                    {
                        // Only these three conversion exceptions are swallowed. A value such as
                        // "abc" for an int property leaves the property unchanged, while an
                        // exception thrown by a property setter still propagates, wrapped in
                        // TargetInvocationException.
                        property.SetValue(model, Convert.ChangeType(value, type), null);
                    }
                    catch (FormatException)
                    {
                    }
                    catch (InvalidCastException)
                    {
                    }
                    catch (OverflowException)
                    {
                    }
                }
                list.Add(model);
            }
            return list;
        }
    }
}
