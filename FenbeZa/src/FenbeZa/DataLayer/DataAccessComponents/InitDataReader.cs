/*
 * Streams records from an XML fragment embedded as a manifest resource. Init must run first: it
 * opens the stream and reads the leading element's Name and Count. Each Read then advances one
 * node and loads that element's attributes into a dictionary, which GetDictionary returns and
 * GetValue passes to a parser. Dispose closes the reader, and any later Read throws.
 */
namespace FenbeZa.DataLayer.DataAccessComponents
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Xml;
    using ApplicationFacade;

    public class InitDataReader : IInitDataReader
    {
        public string Name { get; protected set; }
        public int Count { get; protected set; }

        private XmlReader reader = null;
        string assemblyName = null;
        string resourceName = null;

        private Dictionary<string, string> dic = null;

        public InitDataReader(string assemblyName, string resourceName)
        {
            this.assemblyName = assemblyName;
            this.resourceName = resourceName;
        }

        public void Init()
        {
            // The manifest name is assemblyName.resourceName, for example PelveRelRes.R_OKVED.xml.
            // A null stream means no such resource exists.
            Stream str = Assembly.Load(assemblyName).GetManifestResourceStream(assemblyName + '.' + resourceName);
            if (str == null)
            {
                throw new Exception(string.Format("Unable to load resource {1} from assembly {0}", assemblyName, resourceName));
            }

            // Fragment conformance allows several top-level elements. Whitespace and comments are
            // skipped, so Read lands only on meaningful nodes.
            XmlReaderSettings settings = new XmlReaderSettings { ConformanceLevel = ConformanceLevel.Fragment, IgnoreWhitespace = true, IgnoreComments = true };
            reader = XmlReader.Create(str, settings);
            reader.Read();
            Name = reader["Name"];
            // Throws if the header lacks a numeric Count attribute.
            Count = int.Parse(reader["Count"]);
        }

        public bool Read()
        {
            // Cleared first so that after the last record or an error, GetValue returns default
            // rather than stale values.
            dic = null;

            if (reader == null)
            {
                throw new ArgumentNullException("Reader can not be null");
            }

            if (!reader.Read())
            {
                return false;
            }

            // Any non-element node, such as an end tag or text, throws, so records must be
            // attribute-only elements.
            if (reader.NodeType != XmlNodeType.Element)
            {
                throw new ArgumentException("Reader is not XML node");
            }

            // Parse Kvps
            dic = new Dictionary<string, string>();
            for (int k = 0; k < reader.AttributeCount; k++)
            {
                reader.MoveToAttribute(k);
                dic.Add(reader.Name, reader.Value);
            }

            return true;
        }

        public Dictionary<string, string> GetDictionary()
        {
            return dic;
        }

        public T GetValue<T>(Func<IDictionary<string, string>, T> parser)
        {
            if (parser == null)
            {
                throw new ArgumentNullException("Parser can not be null");
            }

            // Before the first Read or after the end, the parser is not called.
            if (dic == null)
            {
                return default(T);
            }

            return parser(dic);
        }

        public void Dispose()
        {
            if (reader != null)
            {
                // Disposal errors are swallowed and reader is set to null, so a second Dispose
                // does nothing.
                try
                {
                    reader.Dispose();
                }
                catch
                {
                }
            }

            reader = null;
        }
    }
}
