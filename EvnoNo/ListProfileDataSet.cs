/*
 * Holds saved grid layouts in memory as a typed DataSet with one table, ListProfile, with three
 * string columns (List, Name, XmlProfile) and a primary key on the pair (List, Name). The
 * constructor builds the table and registers it. The table's overrides make every new row a
 * ListProfileRow, and FindByListName looks a row up by that key.
 */
using System;
using System.Data;

namespace EvnoNo
{
    /// <summary>
    /// Typed DataSet of the saved layouts: table ListProfile, keyed by (List, Name).
    /// </summary>
    public class ListProfileDataSet : DataSet
    {
        public ListProfileDataSet()
        {
            DataSetName = "ListProfileDataSet";
            ListProfile = new ListProfileDataTable();
            Tables.Add(ListProfile);
        }

        public ListProfileDataTable ListProfile { get; }

        public class ListProfileDataTable : TypedTableBase<ListProfileRow>
        {
            public ListProfileDataTable()
            {
                TableName = "ListProfile";
                Columns.Add("List", typeof(string));
                Columns.Add("Name", typeof(string));
                Columns.Add("XmlProfile", typeof(string));
                // The two-column key keeps each (List, Name) pair unique, so adding a second row
                // with the same pair throws a ConstraintException. Rows.Find depends on this key
                // being set.
                PrimaryKey = new[] { Columns["List"], Columns["Name"] };
            }

            public ListProfileRow FindByListName(string list, string name)
            {
                // Gives null when no row has that pair, because Find returns null and the cast
                // keeps it.
                return (ListProfileRow)Rows.Find(new object[] { list, name });
            }

            protected override Type GetRowType()
            {
                return typeof(ListProfileRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new ListProfileRow(builder);
            }
        }

        public class ListProfileRow : DataRow
        {
            internal ListProfileRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string List { get => (string)this["List"]; set => this["List"] = value; }

            public string Name { get => (string)this["Name"]; set => this["Name"] = value; }

            public string XmlProfile { get => (string)this["XmlProfile"]; set => this["XmlProfile"] = value; }
        }
    }
}
