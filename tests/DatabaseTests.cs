/*
 * Drives the program's database-facing code over a live connection. Layout profiles are saved and
 * loaded through their dialogs, the licence check runs against a refused key and against a missing
 * table, and SqlDataAccess reads and writes inside and outside transactions. Each test gets its
 * own open connection, a random list name that keeps its profile rows apart, and an empty temp
 * log. Dialogs are driven through Ui.Answer, whose callback receives each window the code under
 * test opens and fills it in, clicks it or closes it.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BelbeRel;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid;
using EvnoNo;
using ObdaZo;
using Xunit;

namespace Tests
{
    /// <summary>Runs against the SQL Server stand-in named by the connection string in App.config.</summary>
    public class DatabaseTests : IDisposable
    {
        /// <summary>
        /// Opens the .config file that belongs to the test assembly's own path, so the connection
        /// string comes from the test project's settings.
        /// </summary>
        internal static readonly string ConnectionString = ConfigurationManager.OpenExeConfiguration(typeof(DatabaseTests).Assembly.Location)
            .ConnectionStrings.ConnectionStrings["Database"].ConnectionString;
        private readonly SqlConnection _connection = new SqlConnection(ConnectionString);
        /// <summary>
        /// xUnit creates a new instance for every test, so each test gets its own 32-hex-digit list
        /// name, and Dispose can delete just that test's profiles.
        /// </summary>
        private readonly string _list = Guid.NewGuid().ToString("N");
        private readonly string _log = Path.GetTempFileName();
        private readonly SqlDataAccess _data = new SqlDataAccess();

        public DatabaseTests()
        {
            _connection.Open();
        }

        public void Dispose()
        {
            // Runs after every test. ObdaZo is emptied whole, including any row a test inserted.
            Execute("delete from BRATAZAListProfile where List = @List", new SqlParameter("List", _list));
            Execute("delete from ObdaZo");
            _connection.Dispose();
        }

        /// <summary>
        /// Each statement commits at once, so reads made later, even through other connections, see
        /// its effect.
        /// </summary>
        private void Execute(string sql, params SqlParameter[] parameters)
        {
            SqlTransaction transaction = _connection.BeginTransaction();
            _data.ExecuteNonQuery(transaction, sql, parameters);
            transaction.Commit();
        }

        /// <summary>
        /// Single throws unless exactly one SimpleButton on the form has that text, so a renamed or
        /// duplicated button fails the test.
        /// </summary>
        private static void Click(Form form, string text) => form.Controls.OfType<SimpleButton>().Single(b => b.Text == text).PerformClick();

        [Fact]
        public void SaveProfileInsertsThenReplacesAndRefusesAnEmptyName()
        {
            // Both passes save under the same name, so the second pass exercises replacing a
            // stored profile instead of adding one.
            foreach (string xml in new[] { "<Layout>1</Layout>", "<Layout>2</Layout>" })
            {
                int refusals = 0;
                string name = null;
                Ui.Answer(() => name = ListProfile.SaveProfile(_connection, null, _log, "Takeaway", _list, xml), form =>
                {
                    // Any window other than the save dialog counts as a refusal and is closed.
                    // Exactly one is expected per pass, caused by the first OK pressed while the
                    // name is still empty.
                    if (!(form is SaveLayoutXtraForm)) { refusals++; form.Close(); return; }
                    Click(form, "OK");
                    // An empty name must leave the dialog open, so the second OK, after the name
                    // is typed, is what completes the save.
                    Assert.True(form.Visible);
                    Ui.Find<ComboBox>(form).Text = "Mine";
                    Click(form, "OK");
                });
                Assert.Equal("Mine", name);
                Assert.Equal(1, refusals);
            }
            // Only the second layout remains under this list, so saving under an existing name
            // replaced that row.
            Assert.Equal(new[] { "<Layout>2</Layout>" }, _data.ExecuteStringList(ConnectionString,
                "select XmlProfile from BRATAZAListProfile where List = @List", new SqlParameter("List", _list)));
        }

        [Fact]
        public void LoadProfileAppliesThePickedLayoutAndCancelGivesEmpty()
        {
            // The two stored layouts differ only in the Amount width, 140 in B and 50 in A, so the
            // width after loading shows which layout was applied.
            GridView view = EvnoNoTests.Grid();
            view.Columns["Amount"].Width = 140;
            string wide = DevExpressHelper.SaveLayoutToXml(view);
            view.Columns["Amount"].Width = 50;
            // B is inserted before A, yet the dialog must offer A then B, so the offered names are
            // sorted rather than kept in insertion order.
            foreach (var (name, xml) in new[] { ("B", wide), ("A", DevExpressHelper.SaveLayoutToXml(view)) })
                Execute("insert into BRATAZAListProfile(List, Name, XmlProfile) values (@List, @Name, @XmlProfile)",
                    new SqlParameter("List", _list), new SqlParameter("Name", name), new SqlParameter("XmlProfile", xml));

            string[] offered = null;
            string picked = null;
            Ui.Answer(() => picked = ListProfile.LoadProfile(_connection, null, _log, "Takeaway", view, _list), form =>
            {
                ListBox list = Ui.Find<ListBox>(form);
                offered = list.Items.Cast<string>().ToArray();
                list.SelectedItem = "B";
                Click(form, "OK");
            });
            Assert.Equal(new[] { "A", "B" }, offered);
            Assert.Equal("B", picked);
            // The width is back at 140 on the same view object, so layout B was restored onto the
            // caller's grid.
            Assert.Equal(140, view.Columns["Amount"].Width);

            // Pressing Cancelar must make LoadProfile return an empty string, not null.
            Ui.Answer(() => picked = ListProfile.LoadProfile(_connection, null, _log, "Takeaway", view, _list), form => Click(form, "Cancelar"));
            Assert.Equal("", picked);
        }

        [Fact]
        public void ValidateDatabaseRefusesTheStoredKey()
        {
            // The row is stored against the current licence info, yet validation must still refuse
            // the key.
            Execute("insert into ObdaZo(Info, KeyValue) values (@Info, @KeyValue)", new SqlParameter("Info", License.GetInfo()), new SqlParameter("KeyValue", "0101209912345678"));
            bool valid = true;
            var boxes = Ui.Answer(() => valid = License.ValidateDatabase(_connection, Product.Takeaway, 1, null, _log));
            Assert.False(valid);
            Assert.Equal("Takeaway", boxes.Single().Text);
            // The refusal must show exactly one box captioned with the product and must not be
            // logged, so the log file stays at zero length.
            Assert.Equal(0, new FileInfo(_log).Length);
        }

        [Fact]
        public void ValidateDatabaseLogsAndShowsAMissingTable()
        {
            // Without the table, validation must fail, show two boxes captioned Station and log
            // the table's name. The finally block recreates the table from the project's script,
            // found relative to the working directory, so later tests find it again.
            Execute("drop table ObdaZo");
            try
            {
                bool valid = true;
                var boxes = Ui.Answer(() => valid = License.ValidateDatabase(_connection, Product.Station, 1, null, _log));
                Assert.False(valid);
                Assert.Equal(new[] { "Station", "Station" }, boxes.Select(b => b.Text));
                Assert.Contains("ObdaZo", File.ReadAllText(_log));
            }
            finally
            {
                Execute(File.ReadAllText("../../../../ObdaZo/sql/ObdaZo.sql"));
            }
        }

        [Fact]
        public void SqlDataAccessInAndOutOfTransactions()
        {
            var table = new DataTable();
            // Filling from the empty ObdaZo gives the table only its two columns, and the rows
            // added below fill them in that order.
            _data.Fill(table, ConnectionString, "select Info, KeyValue from ObdaZo");
            Assert.Equal(new[] { "Info", "KeyValue" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            table.Rows.Add(1, "one");
            table.Rows.Add(2, "two");
            table.Rows.Add(3, "three");

            // Trace: the first Update inserts 1, 2 and 3. After the edits, only row 1 is modified
            // and row 2 is deleted, so the second Update sends one update and one delete. The
            // direct insert of 4 then leaves 1, 3 and 4.
            SqlTransaction transaction = _connection.BeginTransaction();
            // Each call builds a new SqlParameter, because one parameter object cannot sit in two
            // commands' collections. The source column name tells Update which DataTable column
            // supplies the value.
            SqlParameter Info() => new SqlParameter("Info", SqlDbType.Int, 0, "Info");
            SqlParameter KeyValue() => new SqlParameter("KeyValue", SqlDbType.NVarChar, 100, "KeyValue");
            _data.Update(transaction, table, _data.PrepareCommand(transaction, "insert into ObdaZo(Info, KeyValue) values (@Info, @KeyValue)", Info(), KeyValue()), null, null);
            // Marks the three inserted rows unchanged, so the second Update sees only the
            // modification and deletion made below.
            table.AcceptChanges();
            table.Rows[0]["KeyValue"] = "uno";
            table.Rows[1].Delete();
            _data.Update(transaction, table,  null,
                _data.PrepareCommand(transaction, "update ObdaZo set KeyValue = @KeyValue where Info = @Info", KeyValue(), Info()),
                _data.PrepareCommand(transaction, "delete from ObdaZo where Info = @Info", Info()));
            _data.ExecuteNonQuery(transaction, "insert into ObdaZo(Info, KeyValue) values (@Info, @KeyValue)", new SqlParameter("Info", 4), new SqlParameter("KeyValue", "four"));
            Assert.Equal(new[] { 1, 3, 4 }, _data.ExecuteArray<int>(transaction, "select Info from ObdaZo order by Info"));
            // Row 3 must come back as null through the nullable element type, while rows 1 and 4
            // keep their values.
            Assert.Equal(new int?[] { 1, null, 4 }, _data.ExecuteArray<int?>(transaction, "select case when Info = 3 then null else Info end from ObdaZo order by Info"));
            Assert.Equal(new[] { "uno" }, _data.ExecuteStringList(transaction, "select KeyValue from ObdaZo where Info = @Info", new SqlParameter("Info", 1)));
            // No row has Info 2 any more, so ExecuteScalar must return the supplied default
            // "none".
            Assert.Equal("none", _data.ExecuteScalar(transaction, "none", "select KeyValue from ObdaZo where Info = 2"));
            transaction.Commit();

            var read = new DataTable();
            transaction = _connection.BeginTransaction();
            // Rows after Info 1 are three and four, in that order.
            _data.Fill(transaction, read, "select KeyValue from ObdaZo where Info > @Info order by Info", new SqlParameter("Info", 1));
            Assert.Equal(new object[] { "three", "four" }, read.Rows.Cast<DataRow>().Select(r => r[0]));
            _data.ExecuteNonQuery(transaction, "delete from ObdaZo");
            // Inside this transaction the delete leaves a count of 0.
            Assert.Equal(0, _data.ExecuteScalar(transaction, -1, "select count(*) from ObdaZo"));
            transaction.Rollback();
            // The rollback undoes that delete, so a separate connection still sees three rows.
            Assert.Equal(3, _data.ExecuteStringList(ConnectionString, "select KeyValue from ObdaZo").Count);
        }
    }
}
