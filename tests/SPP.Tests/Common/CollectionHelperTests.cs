/*
 * Checks conversions between typed lists and DataTables in both directions, plus plain array and
 * list copies. Properties map to columns by name, so the tests build tables whose column order
 * differs from the property order and that hold columns no property matches.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Xunit;

namespace SPP.Tests.Common
{
    public class CollectionHelperTests
    {
        public class Item
        {
            public int Id { get; set; }
            public string Name { get; set; }
        }

        [Fact]
        public void ListBecomesATableWithAColumnPerPropertyAndARowPerItem()
        {
            // Both items share one type, so the table is named after that type and has one typed
            // column per public property. Rows keep list order, traced here as "1 tea" then "2
            // jam".
            DataTable table = CollectionHelper.ConvertTo<Item>(new List<Item> { new Item { Id = 1, Name = "tea" }, new Item { Id = 2, Name = "jam" } });

            Assert.Equal("Item", table.TableName);
            Assert.Equal(typeof(int), table.Columns["Id"].DataType);
            Assert.Equal(typeof(string), table.Columns["Name"].DataType);
            Assert.Equal(new[] { "1 tea", "2 jam" }, table.Rows.Cast<DataRow>().Select(r => r["Id"] + " " + r["Name"]));
        }

        [Fact]
        public void TableBecomesAListOfItemsFilledByColumnName()
        {
            // Name is added before Id, the reverse of Item's property order, so this passes only
            // if cells are matched to properties by column name rather than by position.
            var table = new DataTable();
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Id", typeof(int));
            table.Rows.Add("tea", 1);
            table.Rows.Add("jam", 2);

            IList<Item> items = CollectionHelper.ConvertTo<Item>(table);

            Assert.Equal(new[] { "1 tea", "2 jam" }, items.Select(i => i.Id + " " + i.Name));
        }

        [Fact]
        public void NullCellsBecomeNullAndColumnsWithoutAPropertyAreLeftOut()
        {
            var table = new DataTable();
            table.Columns.Add("Id", typeof(int));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Price", typeof(decimal));
            // The DBNull in Name must come back as a null string, and Price, which Item has no
            // property for, must be skipped without an error.
            table.Rows.Add(1, DBNull.Value, 2.5m);

            Item item = CollectionHelper.ConvertTo<Item>(table).Single();

            Assert.Equal(1, item.Id);
            Assert.Null(item.Name);
        }

        [Fact]
        public void ArraysAndListsConvertBothWaysInOrder()
        {
            List<string> list = CollectionHelper.ConvertArrayToList(new[] { "a", "b", "c" });
            Assert.Equal(new[] { "a", "b", "c" }, list);
            Assert.Equal(new[] { "a", "b", "c" }, CollectionHelper.ConvertListToArray(list));
        }

        [Fact]
        public void NullConvertsToNull()
        {
            Assert.Null(CollectionHelper.ConvertArrayToList<string>(null));
            Assert.Null(CollectionHelper.ConvertListToArray<string>(null));
            // The cast selects the DataTable overload of ConvertTo.
            Assert.Null(CollectionHelper.ConvertTo<Item>((DataTable)null));
        }
    }
}
