/*
 * Parses a VAST document from an XML string once, in the constructor, through VUtils.Deserialize,
 * and returns that same parsed object from GetVAST on every call.
 */
using UnityEngine;

namespace ValintaMusicStreaming
{
    public class XmlParser
    {
        #region Fields
        VAST DeserializedXML;
        #endregion Fields

        #region Constructors
        public XmlParser(string xml)
        {
            DeserializedXML = VUtils.Deserialize<VAST>(xml);
        }
        #endregion Constructors

        #region Methods
        public VAST GetVAST()
        {
            return DeserializedXML;
        }
        #endregion Methods
    }//class
}//namespace
