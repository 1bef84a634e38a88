using System;

namespace OsmExplorer.Exceptions
{
    /// <summary>
    /// A query that fails, or that finds no link where one is asked for.
    /// </summary>
    public class DatabaseException : Exception
    {
        public DatabaseException(string message, Exception inner = null) : base(message, inner)
        {
        }
    }
}
