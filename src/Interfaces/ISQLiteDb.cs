namespace RENVIREL.Interfaces
{
    public interface ISQLiteDb
    {
        /// <summary>
        /// Returns the database file path rather than an open connection.
        /// </summary>
        string GetDatabasePath();
    }
}
