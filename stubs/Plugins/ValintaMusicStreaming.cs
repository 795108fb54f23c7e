// Stand-in for the ValintaMusicStreaming plug-in's VAST ad document and its XML helper: the document's version and
// its ads with their titles and media files, read with System.Xml.Serialization.
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace ValintaMusicStreaming
{
    [XmlRoot("VAST")]
    public class VAST
    {
        [XmlAttribute("version")] public string Version;
        [XmlElement("Ad")] public List<VASTAd> Ads = new List<VASTAd>();
    }

    public class VASTAd
    {
        [XmlAttribute("id")] public string Id;
        public VASTInLine InLine;
    }

    public class VASTInLine
    {
        public string AdSystem;
        public string AdTitle;
        [XmlArray("Creatives"), XmlArrayItem("Creative")] public List<VASTCreative> Creatives = new List<VASTCreative>();
    }

    public class VASTCreative
    {
        public VASTLinear Linear;
    }

    public class VASTLinear
    {
        public string Duration;
        [XmlArray("MediaFiles"), XmlArrayItem("MediaFile")] public List<string> MediaFiles = new List<string>();
    }

    public static class VUtils
    {
        public static T Deserialize<T>(string xml)
        {
            using (var reader = new StringReader(xml))
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
        }
    }
}
