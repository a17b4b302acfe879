using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using RegName.Utilities.Serialization;

namespace Example
{
    /// <summary>
    /// The list of servers that the example writes and reads back.
    /// </summary>
    [XmlRoot("servers", Namespace = "urn:servers")]
    public class Servers
    {
        /// <summary>
        /// Host names of the servers.
        /// </summary>
        [XmlElement("server")]
        public string[] Server { get; set; }
    }

    /// <summary>
    /// Writes two servers to an XML file with a DOCTYPE, and reads them back against servers.xsd.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Runs the example, returning 1 when either job fails.
        /// </summary>
        public static async Task<int> Main()
        {
            // Both files stand beside the program, so the example leaves nothing in the caller's folder.
            var file = Path.Combine(AppContext.BaseDirectory, "servers.xml");
            var schema = Path.Combine(AppContext.BaseDirectory, "servers.xsd");
            var servers = new Servers { Server = new[] { "alpha.example", "beta.example" } };

            var state = await Serialization.Serialize(servers, file, "servers", "<!ENTITY owner \"operations\">", CancellationToken.None);
            if (state is SerializationSuccess<Servers>)
            {
                state = await Serialization.Deserialize<Servers>(file, "urn:servers", schema, CancellationToken.None);
            }
            if (state is SerializationFailure failure)
            {
                Console.WriteLine($"Failed: {failure.Exception}");
                return 1;
            }
            var success = (SerializationSuccess<Servers>)state;
            foreach (var server in success.Result.Server)
            {
                Console.WriteLine($"Server: {server}");
            }
            foreach (var message in success.ValidationEventArgs)
            {
                Console.WriteLine($"{message.Severity}: {message.Message}");
            }
            return 0;
        }
    }
}
