/*
 * Compresses outgoing SOAP messages into a zip archive and unpacks incoming ones. ChainStream
 * replaces the transport stream with a memory buffer, so the serializer writes into the buffer and
 * the deserializer reads from it. In ProcessMessage, after serialization the buffer is zipped into
 * the transport stream, and before deserialization the transport stream is unzipped into the
 * buffer. The attribute, placed on web methods, selects this extension; both directions wrap the
 * transport stream in ProgressStream.
 */
using System;
using System.IO;
using System.Web.Services.Protocols;
using ICSharpCode.SharpZipLib.Zip;

namespace Common.Synchronization.Common
{
    public class CompressionSoapExtension : SoapExtension
    {
        /// <summary>
        /// 9 is the highest SharpZipLib compression level on its 0 to 9 scale.
        /// </summary>
        private const int CompressLevel = 9;
        private const int BuffSize = 4096;

        private Stream _oldStream;
        private Stream _newStream;

        /// <summary>
        /// Keeps the real stream and hands back a new memory buffer; ProcessMessage relies on both
        /// fields, so this must run first for each message.
        /// </summary>
        public override Stream ChainStream(Stream stream)
        {
            _oldStream = stream;
            _newStream = new MemoryStream();
            return _newStream;
        }

        /// <summary>
        /// The attribute found on the web method is handed back as the initializer and later passed
        /// to Initialize.
        /// </summary>
        public override object GetInitializer(LogicalMethodInfo methodInfo, SoapExtensionAttribute attribute)
        {
            return attribute;
        }

        public override object GetInitializer(Type type)
        {
            return typeof(CompressionSoapExtension);
        }

        public override void Initialize(object initializer)
        {
            var attrib = (CompressionSoapExtensionAttribute)initializer;
            if (attrib == null) throw new NotImplementedException();
        }

        private static void SZip(Stream srcStream, Stream outStream)
        {
            var data = new byte[BuffSize];
            using (var zip = new ZipOutputStream(outStream))
            {
                zip.SetLevel(CompressLevel);

                // The whole message goes into one entry whose Size is the source length, so the
                // source must be seekable and positioned at its start.
                var entry = new ZipEntry("soap data") { Size = srcStream.Length, DateTime = DateTime.Now };
                zip.PutNextEntry(entry);
                while (true)
                {
                    var count = srcStream.Read(data, 0, data.Length);
                    if (count > 0)
                    {
                        zip.Write(data, 0, count);
                    }
                    else
                    {
                        break;
                    }
                }

                zip.CloseEntry();
                zip.Finish();
                zip.Close();
            }
        }

        private static void UnSZip(Stream srcStream, Stream outStream)
        {
            var data = new byte[BuffSize];
            using (var zip = new ZipInputStream(srcStream))
            {
                // Only the first entry is read; with no entry the output stays empty.
                var entry = zip.GetNextEntry();
                if (entry == null) return;

                while (true)
                {
                    var count = zip.Read(data, 0, data.Length);
                    if (count > 0)
                    {
                        outStream.Write(data, 0, count);
                    }
                    else
                    {
                        break;
                    }
                }

                zip.Flush();
                zip.Close();
            }
        }

        public override void ProcessMessage(SoapMessage message)
        {
            switch (message.Stage)
            {
                //после всех обработчиков перед передачей
                case SoapMessageStage.AfterSerialize:
                    // The serializer leaves the buffer positioned at its end, so it is rewound
                    // before being zipped.
                    _newStream.Seek(0, SeekOrigin.Begin);
                    SZip(_newStream, new ProgressStream(_oldStream));
                    break;

                //перед десериализацией
                case SoapMessageStage.BeforeDeserialize:
                    UnSZip(new ProgressStream(_oldStream), _newStream);
                    // Rewinding lets the deserializer read the unpacked message from its
                    // beginning.
                    _newStream.Seek(0, SeekOrigin.Begin);
                    break;
            }

        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class CompressionSoapExtensionAttribute : SoapExtensionAttribute
    {
        public override Type ExtensionType
        {
            get { return typeof(CompressionSoapExtension); }
        }

        /// <summary>
        /// Priority is only stored here; ExtensionType is what links the attribute to the
        /// extension.
        /// </summary>
        private int _priority;
        public override int Priority
        {
            get { return _priority; }
            set { _priority = value; }
        }

    }
}
