/*
 * Receives the configuration through Init and hands out a new database connection for each call.
 */
using System.Data.Common;

namespace ServiceProvider.Common.Interfaces
{
    public interface IPvsDataAccess
    {
        void Init(IConfiguration configuration);
        DbConnection GetNewDbConnection();
    }
}
