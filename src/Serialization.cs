using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace RegName.Utilities.Serialization
{
    /// <summary>
    /// Serializes, and deserializes generic objects.
    /// </summary>
    public static class Serialization
    {
        /// <summary>
        /// Deserializes an XML document.
        /// </summary>
        public static async Task<SerializationState> Deserialize<T>(string file, string targetNamespace, string schemeUri, CancellationToken cancellationToken)
        {
            var xmlSerializer = new XmlSerializer(typeof(T));
            var validationEventArgs = new List<ValidationEventArgs>();
            var settings = new XmlReaderSettings
            {
                Async = true,
                DtdProcessing = DtdProcessing.Parse,
                XmlResolver = null,
                ValidationType = ValidationType.Schema,
                ValidationFlags = XmlSchemaValidationFlags.ProcessInlineSchema | XmlSchemaValidationFlags.ProcessSchemaLocation | XmlSchemaValidationFlags.ReportValidationWarnings | XmlSchemaValidationFlags.ProcessIdentityConstraints,
                Schemas = new XmlSchemaSet(),
            };
            // Messages, warnings included, are collected rather than thrown, so both outcomes can
            // return them alongside the result.
            void ValidationEventHandler(object sender, ValidationEventArgs e)
            {
                validationEventArgs.Add(e);
            }
            try
            {
                settings.ValidationEventHandler += ValidationEventHandler;
                // The schema must be in the set before the reader is created, since the reader
                // takes the settings as they stand at that moment.
                settings.Schemas.Add(targetNamespace, schemeUri);
                T result;
                using (var fileStream = await Miscellaneous.GetFileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read, cancellationToken))
                using (var xmlReader = XmlReader.Create(fileStream, settings))
                {
                    var stringBuilder = new StringBuilder();
                    using (var stringWriter = new StringWriter(stringBuilder))
                    {
                        // Each pass copies the current element and its subtree into the buffer,
                        // or steps over any other node, and either way moves the reader on, so it
                        // is read only to reach the first node. The whole document is validated
                        // once as it is read and reaches the serializer as a single string.
                        await xmlReader.ReadAsync();
                        while (!xmlReader.EOF)
                        {
                            await stringWriter.WriteAsync(await xmlReader.ReadOuterXmlAsync());
                        }
                    }
                    // The buffered text is deserialized apart from the validating reader, so
                    // validation messages are collected in full before the object is built.
                    using (var stringReader = new StringReader(stringBuilder.ToString()))
                    {
                        result = (T)xmlSerializer.Deserialize(stringReader);
                    }
                }
                return new SerializationSuccess<T>(result, validationEventArgs);
            }
            catch (Exception exception)
            {
                // Any exception becomes a failure state, so callers inspect the returned type
                // instead of catching.
                return new SerializationFailure(exception, validationEventArgs);
            }
            finally
            {
                // The handler is removed even when reading throws, which keeps the settings from
                // holding on to the list after the call.
                settings.ValidationEventHandler -= ValidationEventHandler;
            }
        }

        /// <summary>
        /// Serializes the specified object <paramref name="obj"/> to a file <paramref name="file"/>, specifying the document type <paramref name="name"/>, and its subset <paramref name="subset"/>.
        /// </summary>
        public static async Task<SerializationState> Serialize<T>(T obj, string file, string name, string subset, CancellationToken cancellationToken)
        {
            var xmlSerializer = new XmlSerializer(typeof(T));
            try
            {
                using (var memoryStream = new MemoryStream())
                using (var xmlWriter = XmlWriter.Create(memoryStream, new XmlWriterSettings
                {
                    Async = true,
                    Indent = true,
                    IndentChars = "    ",
                    OmitXmlDeclaration = false
                }))
                {
                    // The document type is written before the root element, because a doctype
                    // cannot follow it.
                    await xmlWriter.WriteDocTypeAsync(name, null, null, subset);
                    xmlSerializer.Serialize(xmlWriter, obj);
                    // Serialization finishes in memory first, so the target file is only opened
                    // and replaced once the writer has produced output without error.
                    using (var fileStream = await Miscellaneous.GetFileStream(file, FileMode.Create, FileAccess.Write, FileShare.Write, cancellationToken))
                    {
                        // The stream is rewound because serializing left its position at the end,
                        // and copying from there would write nothing.
                        memoryStream.Position = 0L;
                        await memoryStream.CopyToAsync(fileStream);
                    }
                }
                // Writing has no object to return, so Result is left at its default and the
                // message list at null.
                return new SerializationSuccess<T>();
            }
            catch (Exception exception)
            {
                return new SerializationFailure(exception);
            }
        }
    }
}
