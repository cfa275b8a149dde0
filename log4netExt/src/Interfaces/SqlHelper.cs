/*
 * Passes schema-table creation for the given connection string and main table name straight to
 * SqlDatabase.CreateOSTables, adding no checks of its own.
 */
using log4net;
using log4net.Core;
using log4net.Util;

namespace log4net.Interfaces
{
    public class SqlHelper : ISqlHelper
    {
        public void CreateOpenSchemaTables(string connectionString, string mainTableName, IErrorHandler errorHandler)
        {
            SqlDatabase.CreateOSTables(connectionString, mainTableName, errorHandler);
       }
    }
}
