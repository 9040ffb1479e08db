/*
 * Stores named grid layout profiles as XML in a database table, keyed by a list identifier plus a
 * profile name, and lets the user pick or name one through modal dialogs. Loading reads every
 * profile of the list in one short transaction, shows the names, looks up the chosen row in the
 * data already read and applies its XML to the grid. Saving reads the same names, shows a save
 * dialog and then writes the XML in a second transaction, updating the row when the key exists and
 * inserting it otherwise. Read and write failures are logged and shown to the user; the public
 * methods return an empty string on cancel or failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid;
using BelbeRel;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace EvnoNo
{
    /// <summary>
    /// All members are static and hold no state; each operation begins and ends its own transaction
    /// on the connection passed in by the caller.
    /// </summary>
    public class ListProfile
    {
        #region SQL

        /// <summary>
        /// Counts rows matching both List and Name, so it returns true for one or more matches and
        /// false for zero.
        /// </summary>
        private static bool ExistsProfile( SqlTransaction sqlTransaction, string list, string name )
        {
            int count;

            using ( SqlDataAccess sqlDataAccess = new SqlDataAccess( ) )
            {
                count = sqlDataAccess.ExecuteScalar<int>( sqlTransaction, 0, commandText: @"  select	count(*)
		            from	BRATAZAListProfile
                    where   List = @List
                            and Name = @Name",
                    parameters: new SqlParameter[]
                                {
                                    new SqlParameter( "List", list ),
                                    new SqlParameter( "Name", name ),
                                } );
            }

            return ( count > 0 );
        }

        private static void InsertProfile( SqlTransaction sqlTransaction, string list, string name, string xmlProfile )
        {
            using ( SqlDataAccess sqlDataAccess = new SqlDataAccess( ) )
            {
                sqlDataAccess.ExecuteNonQuery( sqlTransaction, commandText: @"  insert 
                    into    BRATAZAListProfile(List, Name, XmlProfile) 
                    values  (@List, @Name, @XmlProfile)",
                    parameters: new SqlParameter[]
                                {
                                    new SqlParameter( "List", list ),
                                    new SqlParameter( "Name", name ),
                                    new SqlParameter( "XmlProfile", xmlProfile )
                                } );

            }
        }

        /// <summary>
        /// Only XmlProfile changes; List and Name stay as the row key used for matching.
        /// </summary>
        private static void UpdateProfile( SqlTransaction sqlTransaction, string list, string name, string xmlProfile )
        {
            using ( SqlDataAccess sqlDataAccess = new SqlDataAccess( ) )
            {
                sqlDataAccess.ExecuteNonQuery( sqlTransaction, commandText: @"  update  BRATAZAListProfile 
                    set     XmlProfile = @XmlProfile
                    where   List = @List
                            and Name = @Name",
                    parameters: new SqlParameter[]
                                {
                                    new SqlParameter( "List", list ),
                                    new SqlParameter( "Name", name ),
                                    new SqlParameter( "XmlProfile", xmlProfile )
                                } );
            }
        }

        /// <summary>
        /// The rows are ordered by Name, and GetProfiles keeps that order, so the dialogs list
        /// profile names alphabetically.
        /// </summary>
        private static ListProfileDataSet GetListProfiles( SqlTransaction sqlTransaction, string list )
        {
            ListProfileDataSet listProfileDataSet = new ListProfileDataSet( );

            using ( SqlDataAccess sqlDataAccess = new SqlDataAccess( ) )
            {
                sqlDataAccess.Fill( sqlTransaction, listProfileDataSet.ListProfile, query: @"  select	List, Name, XmlProfile
		            from	BRATAZAListProfile
                    where   List = @List
                    order by Name",
                    parameters: new SqlParameter[]
                                {
                                    new SqlParameter( "List", list ),
                                } );
            }

            return listProfileDataSet;
        }

        /// <summary>
        /// Upsert within one transaction: saving profile "A" for list "L" updates that row if the
        /// count query finds it, otherwise inserts it. Because both statements share the
        /// transaction, a rollback undoes the whole step.
        /// </summary>
        private static void SaveProfile( SqlTransaction sqlTransaction, string list, string name, string xmlProfile )
        {
            if ( ExistsProfile( sqlTransaction, list, name ) ) UpdateProfile( sqlTransaction, list, name, xmlProfile );
            else InsertProfile( sqlTransaction, list, name, xmlProfile );
        }

        #endregion SQL

        #region Facilities

        private static ListProfileDataSet GetListLayouts( SqlConnection sqlConnection, IWin32Window ownerWindow
            , string logFile, string product, string list )
        {
            // BeginTransaction sits outside the try, so if it throws (for example on a closed
            // connection) the exception reaches the public method's catch, which returns an empty
            // string without showing a message.
            SqlTransaction sqlTransaction = sqlConnection.BeginTransaction( );

            try
            {
                ListProfileDataSet listLayoutDataSet = GetListProfiles( sqlTransaction, list );
                // The read is committed at once, so no transaction stays open while the user works
                // in the modal dialog.
                sqlTransaction.Commit( );

                return listLayoutDataSet;
            }
            catch ( Exception ex )
            {
                sqlTransaction.Rollback( );
                ExceptionPublisher.PublishAndShowErrorMessage( ownerWindow, ex, logFile, product
                    , "Não foi possível ler a lista de perfis da lista." );

                // An empty dataset lets the caller continue, and the dialog then opens with no
                // profile names.
                return new ListProfileDataSet( );
            }
        }

        private static List<string> GetProfiles( ListProfileDataSet dataSet )
        {
            return ( from layout in dataSet.ListProfile
                     select layout.Name ).ToList( );
        }

        private static void SaveProfile( SqlConnection sqlConnection, string list, string name, string xmlProfile
            , IWin32Window ownerWindow, string logFile, string product )
        {
            // The caller's connection must be free to begin a transaction here, because the
            // earlier read transaction has already been committed or rolled back.
            SqlTransaction sqlTransaction = sqlConnection.BeginTransaction( );

            try
            {
                SaveProfile( sqlTransaction, list, name, xmlProfile );
                sqlTransaction.Commit( );
            }
            catch ( Exception ex )
            {
                // The error is logged and shown but not rethrown, so the public caller carries on
                // after this call returns.
                sqlTransaction.Rollback( );
                ExceptionPublisher.PublishAndShowErrorMessage( ownerWindow, ex, logFile, product
                    , "Não foi possível gravar perfil da lista." );
            }
        }

        #endregion Facilities

        #region Public

        public static string LoadProfile( SqlConnection sqlConnection, IWin32Window ownerWindow, string logFile
            , string product, GridView gridView, string list )
        {
            try
            {
                ListProfileDataSet listLayoutDataSet = GetListLayouts( sqlConnection, ownerWindow, logFile, product
                    , list );

                using ( LoadLayoutXtraForm loadLayoutForm = new LoadLayoutXtraForm( )
                                                            {
                                                                Layouts = GetProfiles( listLayoutDataSet )
                                                            } )
                {
                    // An empty string means that no profile was applied to the grid.
                    if ( loadLayoutForm.ShowDialog( ) != DialogResult.OK ) return "";

                    // The row is found by the composite key (list, chosen name) in the dataset
                    // already loaded, so no second query is run.
                    string xmlProfile = listLayoutDataSet.ListProfile.FindByListName( list
                        , loadLayoutForm.LayoutName ).XmlProfile;
                    DevExpressHelper.RestoreLayoutFromXml( gridView, xmlProfile );

                    return loadLayoutForm.LayoutName;
                }
            }
            catch ( Exception )
            {
                // Any exception from the lookup, from restoring the layout or from the dialog is
                // swallowed here and reported only as an empty string.
                return "";
            }
        }

        public static string SaveProfile( SqlConnection sqlConnection, IWin32Window ownerWindow, string logFile
            , string product, string list, string xmlProfile )
        {
            try
            {
                ListProfileDataSet listLayoutDataSet = GetListLayouts( sqlConnection, ownerWindow, logFile, product
                    , list );

                using ( SaveLayoutXtraForm saveLayoutForm = new SaveLayoutXtraForm( )
                                                            {
                                                                OwnerWindow = ownerWindow, 
                                                                Layouts = GetProfiles( listLayoutDataSet )
                                                            } )
                {
                    // Cancelling returns an empty string before anything is written.
                    if ( saveLayoutForm.ShowDialog( ) != DialogResult.OK ) return "";

                    // If the user picks an existing name, that profile's XML is overwritten. A new
                    // name creates a row.
                    SaveProfile( sqlConnection, list, saveLayoutForm.LayoutName, xmlProfile, ownerWindow, logFile, product );

                    return saveLayoutForm.LayoutName;
                }
            }
            catch ( Exception )
            {
                return "";
            }
        }

        #endregion Public
    }
}
