using System.Runtime.Serialization.Formatters.Binary;

namespace Infrastructure.Communication.MessagePassing
{
    /// <summary>
    /// Provides a collection of static methods for the client.
    /// </summary>
    public static class AgentClient
    {
        /// <summary>
        ///  These values can be "." or any other specific remote server name
        ///  "." references the local machine
        /// </summary>
        public static void Send( string server_name, string locator, int message_id, object instance )
        {
            // Anonymous types cannot be binary-serialized, so they are recognized by their
            // type-name prefix and sent as a list of property values; every other type goes
            // through the plain serializer.
            var serializer = instance.GetType().Name.StartsWith( "<>f__AnonymousType" ) ? (ObjectSerializer)new AnonymousObjectSerializer() : new ObjectSerializer();

            new ClientMessagePassing( server_name, locator ).SendMessage( message_id, serializer.Serialize( instance ) );
        }

        public static void Send( string locator, int message_id, object instance )
        {
            // "." sends to a pipe on the local machine.
            AgentClient.Send( ".", locator, message_id, instance );
        }
    }
}
