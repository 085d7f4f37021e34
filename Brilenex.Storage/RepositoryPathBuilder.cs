/*
 * Builds the database file path from three parts: the user's roaming application-data folder, then
 * the application folder name from ConfigurationTokens, then downloads.sqlite.
 */
using System;
using System.IO;
using Brilenex.Common;

namespace Brilenex.Storage
{
    public class RepositoryPathBuilder : IRepositoryPathBuilder
    {
        #region Constants

        private const string DBFileName = "downloads.sqlite";

        #endregion

        #region IRepositoryPathBuilder Members

        public string GetPath()
        {
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                ConfigurationTokens.ApplicationAppDataRoamingName, DBFileName);
        }

        #endregion
    }
}
