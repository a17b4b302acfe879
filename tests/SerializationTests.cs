/*
 * Tests for a library that writes an object to an XML file with a DOCTYPE and reads it back with
 * schema validation, using a small XML-mapped type. Each test works in its own temporary
 * directory, which is deleted afterwards. Outcomes come back as success or failure objects rather
 * than as thrown exceptions. Schema errors are reported inside a success, and failed writes leave
 * the file unchanged.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Schema;
using System.Xml.Serialization;
using RegName.Utilities.Serialization;
using Xunit;

namespace SerializationTests
{
    /// <summary>
    /// The namespace must match TargetNamespace, or the schema and the deserializer will not find
    /// the root element.
    /// </summary>
    [XmlRoot("servers", Namespace = "urn:servers")]
    public class Servers
    {
        /// <summary>
        /// Each repeated server element maps to one array entry, in document order.
        /// </summary>
        [XmlElement("server")]
        public string[] Server { get; set; }
    }

    public class SerializationTests : IDisposable
    {
        private const string TargetNamespace = "urn:servers";
        /// <summary>
        /// Reads the schema file from the test output directory, so it has to be copied there at
        /// build time.
        /// </summary>
        private static readonly string Schema = Path.Combine(AppContext.BaseDirectory, "servers.xsd");
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own fresh directory.
        /// </summary>
        private readonly string directory = Directory.CreateTempSubdirectory().FullName;

        public void Dispose() => Directory.Delete(directory, true);

        /// <summary>
        /// Always writes to the same file name, so a later call in the same test overwrites an
        /// earlier one.
        /// </summary>
        private string Write(string text)
        {
            var file = Path.Combine(directory, "servers.xml");
            File.WriteAllText(file, text);
            return file;
        }

        [Fact]
        public async Task SerializeWritesDocTypeAndDeserializeReadsTheObjectBack()
        {
            var file = Path.Combine(directory, "servers.xml");

            var written = await Serialization.Serialize(new Servers { Server = new[] { "alpha", "beta" } }, file, "servers", "<!ENTITY owner \"ops\">", CancellationToken.None);
            var read = await Serialization.Deserialize<Servers>(file, TargetNamespace, Schema, CancellationToken.None);

            Assert.IsType<SerializationSuccess<Servers>>(written);
            // The third argument becomes the DOCTYPE name, and the fourth is placed between the
            // brackets as the internal subset.
            Assert.Contains("<!DOCTYPE servers [<!ENTITY owner \"ops\">]>", File.ReadAllText(file));
            var success = Assert.IsType<SerializationSuccess<Servers>>(read);
            Assert.Equal(new[] { "alpha", "beta" }, success.Result.Server);
            Assert.Empty(success.ValidationEventArgs);
        }

        [Fact]
        public async Task DeserializeReadsARootElementThatNoWhitespacePrecedes()
        {
            // The root element follows the XML declaration directly, with no whitespace or newline
            // between them.
            var file = Write("<?xml version=\"1.0\"?><servers xmlns=\"urn:servers\"><server>x</server><server>y</server></servers>");

            var read = await Serialization.Deserialize<Servers>(file, TargetNamespace, Schema, CancellationToken.None);

            Assert.Equal(new[] { "x", "y" }, Assert.IsType<SerializationSuccess<Servers>>(read).Result.Server);
        }

        [Fact]
        public async Task DeserializeOfAMissingFileFailsWithItsException()
        {
            var read = await Serialization.Deserialize<Servers>(Path.Combine(directory, "missing.xml"), TargetNamespace, Schema, CancellationToken.None);

            Assert.IsType<FileNotFoundException>(Assert.IsType<SerializationFailure>(read).Exception);
        }

        [Fact]
        public async Task DeserializeOfADocumentThatBreaksTheSchemaSucceedsWithTheError()
        {
            // Here host replaces server, which the schema rejects.
            var file = Write("<servers xmlns=\"urn:servers\"><host>x</host></servers>");

            var read = await Serialization.Deserialize<Servers>(file, TargetNamespace, Schema, CancellationToken.None);

            // The schema violation still counts as a success, and exactly one Error-severity event
            // is attached to it.
            var message = Assert.Single(Assert.IsType<SerializationSuccess<Servers>>(read).ValidationEventArgs);
            Assert.Equal(XmlSeverityType.Error, message.Severity);
        }

        [Fact]
        public async Task SerializeThatThrowsLeavesTheFileAsItWas()
        {
            var file = Write("before");

            // The DOCTYPE name is null here, which the test expects to make the write fail.
            var written = await Serialization.Serialize(new Servers(), file, null, null, CancellationToken.None);

            Assert.NotNull(Assert.IsType<SerializationFailure>(written).Exception);
            Assert.Equal("before", File.ReadAllText(file));
        }

        [Fact]
        public async Task BothJobsFailWithACanceledToken()
        {
            var file = Write("before");
            // Passing true creates a token that is already canceled before either call starts.
            var canceled = new CancellationToken(true);

            var written = await Serialization.Serialize(new Servers(), file, "servers", null, canceled);
            var read = await Serialization.Deserialize<Servers>(file, TargetNamespace, Schema, canceled);

            // IsAssignableFrom also accepts subclasses such as TaskCanceledException.
            Assert.IsAssignableFrom<OperationCanceledException>(Assert.IsType<SerializationFailure>(written).Exception);
            Assert.IsAssignableFrom<OperationCanceledException>(Assert.IsType<SerializationFailure>(read).Exception);
            Assert.Equal("before", File.ReadAllText(file));
        }
    }
}
