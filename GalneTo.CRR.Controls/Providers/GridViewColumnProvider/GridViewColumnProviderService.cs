/*
 * Reads, deletes and replaces the rows that hold one user's columns for one grid, each through a
 * stored procedure on the SystemDatabase. GetColumns builds a GridViewDefinition from the rows in
 * the order the reader returns them. SaveColumns first deletes the old rows, then inserts one row
 * per column, with the column's position in the list stored as @Ordinal.
 */
using System.Data;
using System.Data.Common;
using System.Transactions;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace GalneTo.CRR.Providers.GridViewColumnProvider
{
    /// <summary>Keeps each user's column layout of each grid in the SystemDatabase.</summary>
    public static class GridViewColumnProviderService
    {
        /// <summary>The connection string of the SystemDatabase, as the rest of ADF names it.</summary>
        private const string SystemDatabase = "SystemDatabase";

        /// <summary>The user's layout of the grid, or null when the user has saved none.</summary>
        public static GridViewDefinition GetColumns(string userName, string gridViewName)
        {
            Database db = DatabaseFactory.CreateDatabase(SystemDatabase);
            DbCommand dbCommand = db.GetStoredProcCommand("pSystemGridViewColumnRead");
            db.AddInParameter(dbCommand, "@UserName", DbType.String, userName);
            db.AddInParameter(dbCommand, "@GridViewName", DbType.String, gridViewName);
            // Created only when the first row arrives, so a caller must be ready for null rather
            // than an empty Columns list.
            GridViewDefinition definition = null;
            // The using block closes the reader even when reading a field throws.
            using (IDataReader dr = db.ExecuteReader(dbCommand))
            {
                while (dr.Read())
                {
                    if (definition == null)
                    {
                        definition = new GridViewDefinition();
                        definition.Name = gridViewName;
                    }
                    Column column = new Column();
                    column.Name = dr.GetString(dr.GetOrdinal("Name"));
                    // DataField is the only field mapped from a database NULL to null; the other
                    // three are read without that check.
                    column.DataField = dr.IsDBNull(dr.GetOrdinal("DataField")) ? null : dr.GetString(dr.GetOrdinal("DataField"));
                    column.IsVisible = dr.GetBoolean(dr.GetOrdinal("IsVisible"));
                    column.ColumnWidth = dr.GetString(dr.GetOrdinal("ColumnWidth"));
                    definition.Columns.Add(column);
                }
            }
            return definition;
        }

        /// <summary>
        /// Runs the delete procedure for this user and grid. SaveColumns also calls it inside its
        /// own transaction.
        /// </summary>
        public static void DeleteColumns(string userName, string gridViewName)
        {
            Database db = DatabaseFactory.CreateDatabase(SystemDatabase);
            DbCommand dbCommand = db.GetStoredProcCommand("pSystemGridViewColumnDelete");
            db.AddInParameter(dbCommand, "@UserName", DbType.String, userName);
            db.AddInParameter(dbCommand, "@GridViewName", DbType.String, gridViewName);
            db.ExecuteNonQuery(dbCommand);
        }

        /// <summary>Puts the layout in place of the user's saved one, in one transaction.</summary>
        public static void SaveColumns(GridViewDefinition definition, string userName)
        {
            // The delete and every insert commit together at Complete. If an exception leaves this
            // block first, a failed insert does not leave the old layout deleted.
            using (TransactionScope scope = new TransactionScope())
            {
                // The old rows go before the new ones are inserted, so saving twice replaces the
                // layout instead of adding to it.
                DeleteColumns(userName, definition.Name);
                Database db = DatabaseFactory.CreateDatabase(SystemDatabase);
                for (int i = 0; i < definition.Columns.Count; i++)
                {
                    DbCommand dbCommand = db.GetStoredProcCommand("pSystemGridViewColumnInsert");
                    db.AddInParameter(dbCommand, "@UserName", DbType.String, userName);
                    db.AddInParameter(dbCommand, "@GridViewName", DbType.String, definition.Name);
                    // The loop index becomes the ordinal: columns saved as [A, B, C] get 0, 1 and
                    // 2.
                    db.AddInParameter(dbCommand, "@Ordinal", DbType.Int32, i);
                    db.AddInParameter(dbCommand, "@Name", DbType.String, definition.Columns[i].Name);
                    db.AddInParameter(dbCommand, "@DataField", DbType.String, definition.Columns[i].DataField);
                    db.AddInParameter(dbCommand, "@IsVisible", DbType.Boolean, definition.Columns[i].IsVisible);
                    // A null width is stored as an empty string, so GetColumns later gives back ""
                    // for it, not null.
                    db.AddInParameter(dbCommand, "@ColumnWidth", DbType.String, definition.Columns[i].ColumnWidth ?? string.Empty);
                    db.ExecuteNonQuery(dbCommand);
                }
                // Without this call, disposing the scope rolls everything back, including the
                // delete.
                scope.Complete();
            }
        }
    }
}
