using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace ClassXml {
    /// <summary>
    /// Generic XmlSerializer helpers for the settings file; T must be a public type with a
    /// parameterless constructor.
    /// </summary>
    public class csXML {
        public static void load<T>(string filename, ref T setting) {
            XmlSerializer s = new XmlSerializer(typeof(T));
            // DTD processing is prohibited and no resolver is set, so external entities are not
            // loaded. A missing file throws FileNotFoundException from FileMode.Open.
            var reader_settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            using (FileStream fs = new FileStream(filename, FileMode.Open))
            using (XmlReader reader = XmlReader.Create(fs, reader_settings)) {
                setting = (T)s.Deserialize(reader);
            }
        }

        public static void save<T>(string filename, T setting) {
            XmlSerializer s = new XmlSerializer(typeof(T));
            // FileMode.Create truncates any existing file before writing.
            using (FileStream fs = new FileStream(filename, FileMode.Create)) {
                s.Serialize(fs, setting);
            }
        }
    }
}
