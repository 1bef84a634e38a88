using System;

namespace OsmExplorer.Exceptions
{
    /// <summary>
    /// Any failure to make a route; the message is meant for the user.
    /// </summary>
    public class RoutingException : Exception
    {
        public RoutingException(string message, Exception inner = null) : base(message, inner)
        {
        }
    }
}
