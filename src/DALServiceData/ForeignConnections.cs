/*
 * Keeps a process-wide, static registry mapping names to connection strings, which callers attach,
 * detach and query by name.
 */
using System.Collections.Generic;

namespace DALServiceData
{
    public static class ForeignConnections
    {
        #region private
        /// <summary>
        /// The default string comparer makes keys ordinal and case-sensitive, so "Main" and "main"
        /// are separate entries.
        /// </summary>
        static Dictionary<string, string> Connection = new Dictionary<string, string>();
        #endregion
        #region public
        /// <summary>
        /// Attaching an existing name replaces its string; false comes back only when an exception
        /// is caught, such as a null Name.
        /// </summary>
        public static bool AttachConnectionStringName(string Name, string ConnectionString)
        {
            try
            {
                if (!Connection.ContainsKey(Name))
                {
                    Connection.Add(Name, ConnectionString);
                }
                else
                {
                    Connection.Remove(Name);
                    Connection.Add(Name, ConnectionString);
                }

                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// A null Name is not caught here, so ContainsKey throws.
        /// </summary>
        public static bool DetachConnectionStringName(string Name)
        {
            if (!Connection.ContainsKey(Name))
            {
                return false;
            }
            else
            {
                Connection.Remove(Name);
                return true;
            }
        }

        /// <summary>
        /// An unknown name and one attached with an empty string both yield "", so use Contains to
        /// tell them apart.
        /// </summary>
        public static string GetConnectionString(string Name)
        {
            if (Connection.ContainsKey(Name))
            {
                return Connection[Name];
            }
            else
            {
                return "";
            }
        }
        public static bool Contains(string Name)
        {
            if(Connection.ContainsKey(Name))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion
    }
}
