/*
 * Builds a demonstration window: a grid bound to a three-row in-memory table, a calculator editor
 * below it, and a menu whose items each run one call into the helper, license, profile, report and
 * error classes. The log file, the report file and the Database connection string are read from
 * the application configuration when the form is constructed. Every item is registered through
 * Add, which groups items under top-level menus by text and wraps each call so that an exception
 * is logged and shown instead of leaving the click. The database items share one connection that
 * opens on first use and then stays open.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BelbeRel;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using EvnoNo;
using MilaRia;
using ObdaZo;

namespace Example
{
    /// <summary>A grid of sample rows and a menu with an item for each job of the library.</summary>
    public class MainForm : Form
    {
        private const string Product = "Takeaway";
        /// <summary>
        /// A missing key gives null, and that null is then passed as the log path to every
        /// ExceptionPublisher call.
        /// </summary>
        private readonly string _logFile = ConfigurationManager.AppSettings["LogFile"];
        private readonly string _reportFile = ConfigurationManager.AppSettings["ReportFile"];
        /// <summary>
        /// If the configuration has no Database connection string, the indexer gives null and
        /// construction fails here with a NullReferenceException.
        /// </summary>
        private readonly SqlConnectionStringBuilder _database = new SqlConnectionStringBuilder(ConfigurationManager.ConnectionStrings["Database"].ConnectionString);
        private readonly GridControl _grid = new GridControl { Dock = DockStyle.Fill };
        private readonly CalcEdit _calcEdit = new CalcEdit { Dock = DockStyle.Bottom, EditValue = 1234.5m };
        private readonly MenuStrip _menu = new MenuStrip();
        private readonly DataSet _data = new DataSet();
        private SqlConnection _connection;
        /// <summary>
        /// These two fields hold what the save items produced. Until the matching save item has
        /// run, the restore items pass null.
        /// </summary>
        private object _layout;
        private string _xmlLayout;

        private GridView View => _grid.MainView;

        private SqlConnection Connection
        {
            get
            {
                // Opened on first access and then reused by every item that reads Connection. An
                // open that fails throws inside the menu call, and Add's handler reports it.
                if (_connection == null) { _connection = new SqlConnection(_database.ConnectionString); _connection.Open(); }
                return _connection;
            }
        }

        public MainForm()
        {
            Text = "BRATAZA - exemplo";
            Size = new Size(800, 500);
            // The table sits inside _data so that the report items can hand the whole DataSet,
            // holding its one table Items, to PrintManager and PrintPreviewXtraForm.
            DataTable items = _data.Tables.Add("Items");
            items.Columns.Add("Nome", typeof(string));
            items.Columns.Add("Valor", typeof(decimal));
            items.Columns.Add("Quantidade", typeof(int));
            items.Columns.Add("Saldo", typeof(decimal));
            items.Columns.Add("Peso", typeof(double));
            items.Columns.Add("Taxa", typeof(double));
            items.Columns.Add("Código", typeof(string));
            items.Rows.Add("Café", 0.65m, 120, 15.5m, 0.25, 0.23, "C01");
            items.Rows.Add("Pastel de nata", 1.10m, 48, -3.2m, 0.08, 0.13, "P02");
            items.Rows.Add("Sumo de laranja", 2.50m, 12345, -120m, 0.3, 0.06, "S03");
            _grid.DataSource = items;
            // Hidden only in the grid; the column stays in the table and so in the DataSet given
            // to the reports.
            View.Columns["Código"].Visible = false;
            Controls.Add(_grid);
            Controls.Add(_calcEdit);
            // Windows Forms docks the control added last first. So the menu takes the top edge,
            // the calculator editor the bottom, and the grid fills what is left.
            Controls.Add(_menu);

            // ShowDialog(this) returns only when the about box closes. The version shown is this
            // program's assembly version, read through reflection.
            Add("Ajuda", "Sobre", () => new AboutXtraForm
            {
                Product = new AboutLabelControl(Product, new Font("Tahoma", 12F, FontStyle.Bold), Color.Navy, new Point(128, 60)),
                ProductSymbol = new AboutLabelControl("T", new Font("Tahoma", 24F), Color.FromArgb(227, 108, 10), new Point(288, 30)),
                Version = typeof(MainForm).Assembly.GetName().Version.ToString()
            }.ShowDialog(this));
            // Each Colunas item fetches its column from the view by field name when it runs, so it
            // acts on whatever the view holds at that moment.
            Add("Colunas", "Valor como moeda", () => DevExpressHelper.SetColumnAsCurrency(View.Columns["Valor"]));
            Add("Colunas", "Peso como número", () => DevExpressHelper.SetColumnAsNumeric(View.Columns["Peso"]));
            Add("Colunas", "Quantidade como inteiro", () => DevExpressHelper.SetColumnAsInteger(View.Columns["Quantidade"]));
            Add("Colunas", "Taxa como percentagem", () => DevExpressHelper.SetColumnAsPercentage(View.Columns["Taxa"]));
            Add("Colunas", "Saldo como número, negativos a vermelho", () => DevExpressHelper.SetColumnAsNumericAndPaint(View.Columns["Saldo"]));
            Add("Colunas", "Caixa de cálculo como moeda", () => DevExpressHelper.SetAsCurrency(_calcEdit));
            Add("Colunas", "Mostrar ou esconder totais", () => DevExpressHelper.ShowSummaries(View));
            // The Grupos items either name the columns to total, as a one-element list, or use the
            // overload without a list.
            Add("Grupos", "Totais em moeda (Valor)", () => DevExpressHelper.ShowGroupSummaryAsCurrency(View, new[] { View.Columns["Valor"] }.ToList()));
            Add("Grupos", "Totais em moeda (colunas numéricas)", () => DevExpressHelper.ShowGroupSummaryAsCurrency(View));
            Add("Grupos", "Totais numéricos (Peso)", () => DevExpressHelper.ShowGroupSummaryAsNumeric(View, new[] { View.Columns["Peso"] }.ToList()));
            Add("Grupos", "Totais numéricos (colunas numéricas)", () => DevExpressHelper.ShowGroupSummaryAsNumeric(View));
            Add("Grupos", "Totais inteiros (Quantidade)", () => DevExpressHelper.ShowGroupSummaryAsInteger(View, new[] { View.Columns["Quantidade"] }.ToList()));
            Add("Grupos", "Média em percentagem (Taxa)", () => DevExpressHelper.ShowGroupAverageAsPercentage(View, new[] { View.Columns["Taxa"] }.ToList()));
            Add("Grelha", "Painel de grupo", () => DevExpressHelper.ShowGroupPanel(View));
            Add("Grelha", "Escolher colunas", () => DevExpressHelper.ColumnsCustomization(View));
            Add("Grelha", "Copiar", () => DevExpressHelper.CopyData(View));
            Add("Grelha", "Exportar para Excel", () => DevExpressHelper.ExportToExcel(View));
            Add("Grelha", "Imprimir", () => DevExpressHelper.Print(View));
            Add("Grelha", "Pré-visualizar", () => DevExpressHelper.ShowPrintPreview(View));
            // The byte layout lives only in _layout, in memory, so it is gone when the program
            // closes.
            Add("Layout", "Guardar em bytes", () => _layout = DevExpressHelper.SaveLayoutToStream(View));
            Add("Layout", "Repor de bytes", () => DevExpressHelper.RestoreLayoutFromStream(_layout, View));
            Add("Layout", "Guardar em XML", () => _xmlLayout = DevExpressHelper.SaveLayoutToXml(View));
            Add("Layout", "Repor de XML", () => DevExpressHelper.RestoreLayoutFromXml(View, _xmlLayout));
            // Saves the current layout as XML under the product and the list name Exemplo. The
            // load item below uses the same pair, and the Dados item queries the same list name.
            Add("Layout", "Guardar perfil na base de dados", () => ListProfile.SaveProfile(Connection, this, _logFile, Product, "Exemplo", DevExpressHelper.SaveLayoutToXml(View)));
            Add("Layout", "Abrir perfil da base de dados", () => ListProfile.LoadProfile(Connection, this, _logFile, Product, View, "Exemplo"));
            // The enum is written in full because, inside this class, Product means the string
            // constant. The next item passes that constant's text instead.
            Add("Licença", "Validar a chave demo", () => License.Validate(BelbeRel.Product.Takeaway, 1, "demo"));
            Add("Licença", "Validar uma chave pelo nome do produto", () => License.Validate(Product, 100, 1, "0101209912345678"));
            Add("Licença", "Código da máquina", () => MessageBox.Show(this, License.GetInfo().ToString(), Product));
            Add("Licença", "Validar a licença da base de dados", () => License.ValidateDatabase(Connection, BelbeRel.Product.Takeaway, 1, this, _logFile));
            // The using block disposes the manager after Print returns, and also when Print
            // throws, before Add's handler reports the error.
            Add("Relatórios", "Imprimir três cópias", () => { using (var manager = new PrintManager { ReportFile = _reportFile, DataSource = _data, PrinterName = new PrintManager().GetDefaultPrinterName(), NumberOfCopies = 3, AllowMultipleCopies = true, PaperOrientation = CrystalDecisions.Shared.PaperOrientation.Landscape }) manager.Print(); });
            // The four database items pass the user, password, server and catalog taken from the
            // Database connection string. With integrated security the user and password come back
            // as empty strings. The items with a parameter also set Title to Perfis.
            Add("Relatórios", "Imprimir da base de dados", () => { using (var manager = new PrintManager { ReportFile = "keys.txt" }) manager.PrintDatabaseLogon(_database.UserID, _database.Password, _database.DataSource, _database.InitialCatalog); });
            Add("Relatórios", "Imprimir da base de dados com parâmetros", () => { using (var manager = new PrintManager { ReportFile = "keys.txt" }) manager.PrintDatabaseLogon(_database.UserID, _database.Password, _database.DataSource, _database.InitialCatalog, new PrintManagerParameter("Title", "Perfis")); });
            Add("Relatórios", "Pré-visualizar da base de dados", () => { using (var manager = new PrintManager { ReportFile = "keys.txt" }) manager.PrintPreviewDatabaseLogon(_database.UserID, _database.Password, _database.DataSource, _database.InitialCatalog); });
            Add("Relatórios", "Pré-visualizar da base de dados com parâmetros", () => { using (var manager = new PrintManager { ReportFile = "keys.txt" }) manager.PrintPreviewDatabaseLogon(_database.UserID, _database.Password, _database.DataSource, _database.InitialCatalog, new PrintManagerParameter("Title", "Perfis")); });
            // The using block disposes the preview form when its dialog closes.
            Add("Relatórios", "Pré-visualizar os artigos", () => { using (var preview = new PrintPreviewXtraForm()) { preview.Setup(_data, _reportFile); preview.ShowDialog(this); } });
            Add("Relatórios", "Impressora predefinida", () => MessageBox.Show(this, new PrintManager().GetDefaultPrinterName(), Product));
            Add("Erros", "Registar um erro", () => ExceptionPublisher.Publish(_logFile, new InvalidOperationException("Erro de exemplo.")));
            Add("Erros", "Mostrar uma mensagem de erro", () => ExceptionPublisher.ShowErrorMessage(this, "Mensagem de exemplo.", Product));
            Add("Erros", "Registar e mostrar um erro", () => ExceptionPublisher.PublishAndShowErrorMessage(this, new InvalidOperationException("Erro de exemplo."), _logFile, Product, "Ocorreu um erro de exemplo."));
            // Joins one line per entry of Errors, written as reference, colon and message, for
            // example "E1: Nome em falta.".
            Add("Erros", "Juntar erros num resultado", () => { var result = new Result("E1", "Nome em falta."); result.Add("E2", "Valor negativo."); ExceptionPublisher.ShowErrorMessage(this, string.Join(Environment.NewLine, result.Errors.Select(e => e.Reference + ": " + e.Message)), Product); });
            // The list name goes in as the parameter @List, not as part of the SQL text. This
            // query opens its own connection from the connection string rather than using the
            // shared Connection, and the names come back one per line.
            Add("Dados", "Perfis guardados (SqlDataAccess)", () => MessageBox.Show(this, string.Join(Environment.NewLine, new SqlDataAccess().ExecuteStringList(_database.ConnectionString, "select Name from BRATAZAListProfile where List = @List", new SqlParameter("List", "Exemplo"))), Product));
        }

        /// <summary>A menu item that runs one call; what it throws is logged and shown.</summary>
        private void Add(string menu, string item, Action call)
        {
            // Menus are matched by their text, so every item with the same menu name lands under
            // one top-level menu, in the order added. The first item for a new name creates that
            // menu.
            var parent = _menu.Items.OfType<ToolStripMenuItem>().FirstOrDefault(m => m.Text == menu);
            if (parent == null) _menu.Items.Add(parent = new ToolStripMenuItem(menu));
            parent.DropDownItems.Add(item, null, (s, e) =>
            {
                // Catching here keeps any exception from a call, such as a failed database open,
                // from escaping the click handler. The exception is logged to _logFile and its own
                // message is shown.
                try { call(); }
                catch (Exception ex) { ExceptionPublisher.PublishAndShowErrorMessage(this, ex, _logFile, Product, ex.Message); }
            });
        }

        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the UI thread, for example for the
        /// clipboard used by copying.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            // Runs the message loop until the main form closes.
            Application.Run(new MainForm());
        }
    }
}
