namespace RENVIREL.Interfaces
{
    public interface ISQLiteDb
    {
        /// <summary>
        /// Returns a connection string rather than an open connection.
        /// </summary>
        string GetConnection();
    }
}
