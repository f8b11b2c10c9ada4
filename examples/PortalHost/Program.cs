/*
 * Runs one public method from the assembly that declares AppConfig and prints what it returns.
 * Main resolves the type by full name and picks a method by name and argument count. For an
 * instance method it creates the object with its parameterless constructor. It turns each
 * command-line string into the matching parameter's type with Convert, then hands the result to
 * Print, which walks DataSets, tables, dictionaries and sequences recursively. The exit code is 2
 * for too few arguments and 0 once a result is printed; any other failure leaves as an exception.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace PortalHost
{
    /// <summary>
    /// Does the portal's part for one call: the connection strings come from PortalHost.exe.config (AppConfig reads them
    /// by name), the named class is created (not for a static method), the named method is called with the values given
    /// on the command line, and what it answers is printed.
    /// Usage: PortalHost.exe Namespace.Class Method [value ...]   (a list is written a,b,c)
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: PortalHost.exe Namespace.Class Method [value ...]");
                return 2;
            }
            // Passing true makes a name that is not found in that one assembly throw instead of
            // answering null.
            Type type = typeof(AppConfig).Assembly.GetType(args[0], true);
            string[] values = args.Skip(2).ToArray();
            // Methods match on name and parameter count only, so "GetProj a b c d" takes the first
            // four-parameter GetProj that GetMethods yields; overloads with the same count are not
            // told apart by type.
            MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == args[1] && m.GetParameters().Length == values.Length)
                ?? throw new MissingMethodException(args[0], args[1] + " with " + values.Length + " values");
            // CreateInstance throws MissingMethodException when the class has no public
            // parameterless constructor.
            object target = method.IsStatic ? null : Activator.CreateInstance(type);
            object[] arguments = method.GetParameters().Select((p, i) => Convert(values[i], p.ParameterType)).ToArray();
            // An exception thrown inside the called method arrives wrapped in a
            // TargetInvocationException.
            Print(method.Invoke(target, arguments));
            return 0;
        }

        private static object Convert(string value, Type type)
        {
            // Only List<T> itself is split; for List<int>, "1,,2" gives [1, 2] because empty
            // entries are dropped, and "" gives an empty list.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (string item in value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    list.Add(Convert(item, type.GetGenericArguments()[0]));
                return list;
            }
            // The invariant culture makes "1.5" parse the same on every machine; a type with no
            // string converter throws NotSupportedException.
            return TypeDescriptor.GetConverter(type).ConvertFromString(null, CultureInfo.InvariantCulture, value);
        }

        private static void Print(object result)
        {
            // The order matters: string and IDictionary are IEnumerable too, so placing them after
            // the IEnumerable case would print a string one char per line and a dictionary as
            // DictionaryEntry properties.
            switch (result)
            {
                case null:
                    Console.WriteLine("(null)");
                    break;
                case DataSet ds:
                    foreach (DataTable table in ds.Tables)
                        Print(table);
                    break;
                case DataTable table:
                    Console.WriteLine("[" + table.TableName + "] " + table.Rows.Count + " row(s)");
                    Console.WriteLine(string.Join("\t", table.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
                    foreach (DataRow row in table.Rows)
                        Console.WriteLine(string.Join("\t", row.ItemArray.Select(v => System.Convert.ToString(v, CultureInfo.InvariantCulture))));
                    break;
                case string text:
                    Console.WriteLine(text);
                    break;
                case IDictionary dictionary:
                    foreach (DictionaryEntry entry in dictionary)
                        Console.WriteLine(entry.Key + " = " + entry.Value);
                    break;
                case IEnumerable items:
                    foreach (object item in items)
                        Print(item);
                    break;
                default:
                    Type type = result.GetType();
                    // Any other object prints one "Name = value" line per public non-indexed
                    // property.
                    if (type.IsPrimitive || type.IsEnum || result is decimal || result is DateTime)
                        Console.WriteLine(System.Convert.ToString(result, CultureInfo.InvariantCulture));
                    else
                        foreach (PropertyInfo property in type.GetProperties().Where(p => p.GetIndexParameters().Length == 0))
                            Console.WriteLine(property.Name + " = " + System.Convert.ToString(property.GetValue(result), CultureInfo.InvariantCulture));
                    break;
            }
        }
    }
}
