using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.ComponentModel;
using System.Reflection;

public class CollectionHelper
{
    private CollectionHelper() { }

    /// <summary>
    /// Converts a List object to a DataTable object
    /// </summary>
    /// <typeparam name="T">The list type</typeparam>
    /// <param name="list">The list to convert</param>
    /// <returns>The dataTable representation of the list</returns>
    public static DataTable ConvertTo<T>(IList<T> list)
    {
        DataTable tbl = CreateTable<T>();
        Type entityType = typeof(T);
        PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(entityType);

        foreach (T item in list)
        {
            DataRow row = tbl.NewRow();

            foreach (PropertyDescriptor prop in properties)
            {
                row[prop.Name] = prop.GetValue(item);
            }

            tbl.Rows.Add(row);
        }

        return tbl;
    }

    /// <summary>
    /// Converts a list of DataRow objects to a list of a specific type
    /// </summary>
    /// <typeparam name="T">The type to convert the DataRow collection to</typeparam>
    /// <param name="rows">The list of rows to convert</param>
    /// <returns>The List of objects converted from rows</returns>
    public static IList<T> ConvertTo<T>(IList<DataRow> rows)
    {
        IList<T> list = null;

        if (rows != null)
        {
            list = new List<T>();

            foreach (DataRow row in rows)
            {
                T item = CreateItem<T>(row);
                list.Add(item);
            }
        }

        return list;
    }

    /// <summary>
    /// Converts a DataTable to a list of a specific type
    /// </summary>
    /// <typeparam name="T">The type of the list to convert</typeparam>
    /// <param name="table">The DataTable to convert</param>
    /// <returns>The list converted from the DataTable</returns>
    public static IList<T> ConvertTo<T>(DataTable table)
    {
        if (table == null)
        {
            return null;
        }

        List<DataRow> rows = new List<DataRow>();

        foreach (DataRow row in table.Rows)
        {
            rows.Add(row);
        }

        return ConvertTo<T>(rows);
    }

    /// <summary>
    /// Creates an Item T from a data row
    /// </summary>
    /// <typeparam name="T">The type to create</typeparam>
    /// <param name="row">The row to create an item from</param>
    /// <returns></returns>
    public static T CreateItem<T>(DataRow row)
    {
        T item = default(T);
        if (row != null)
        {
            item = Activator.CreateInstance<T>();

            foreach (DataColumn column in row.Table.Columns)
            {
                PropertyInfo prop = item.GetType().GetProperty(column.ColumnName);
                if (prop == null) continue;

                object value = row[column.ColumnName];
                prop.SetValue(item, value == DBNull.Value ? null : value, null);
            }

        }

        return item;
    }

    /// <summary>
    /// Creates a DataTable from a type
    /// </summary>
    /// <typeparam name="T">The type to create the DataTable from</typeparam>
    /// <returns></returns>
    public static DataTable CreateTable<T>()
    {
        Type entityType = typeof(T);
        DataTable tbl = new DataTable(entityType.Name);
        PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(entityType);
        foreach (PropertyDescriptor prop in properties)
        {
            tbl.Columns.Add(prop.Name, prop.PropertyType);
        }

        return tbl;
    }

    public static List<T> ConvertArrayToList<T>(T[] myArray)
    {
        if (myArray == null) return null;

        List<T> newList = new List<T>();
        for (int i = 0; i < myArray.Length; i++)
            newList.Add(myArray[i]);

        return newList;
    }

    public static T[] ConvertListToArray<T>(List<T> myList)
    {
        if (myList == null) return null;

        T[] newArray = new T[myList.Count];
        for (int i = 0; i < newArray.Length; i++)
            newArray[i] = myList[i];

        return newArray;

    }

}
