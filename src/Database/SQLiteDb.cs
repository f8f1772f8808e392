/*
 * Builds the SQLite file path by reading the file name from DatabaseSettings:DatabaseFilename and
 * placing it under the app data directory.
 */
using RENVIREL.Interfaces;
using Microsoft.Extensions.Configuration;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
using Microsoft.Maui.Controls.PlatformConfiguration;
using RENVIREL.DataModels;
using SQLite;
using System.IO;

namespace RENVIREL.Database
{
	public class SQLiteDb: ISQLiteDb
	{
		private readonly IConfiguration _configuration;
		public SQLiteDb(IConfiguration configuration)
		{
			_configuration = configuration;
		}
		public string GetDatabasePath()
		{
			// If the key is absent the indexer returns null, and Path.Combine then throws
			// ArgumentNullException.
			var dbName = _configuration["DatabaseSettings:DatabaseFilename"];
			return Path.Combine(FileSystem.AppDataDirectory, dbName);
		}
	}
}
