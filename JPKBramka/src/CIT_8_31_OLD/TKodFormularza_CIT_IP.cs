namespace JPKBramka.CIT_8_31_OLD
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/03/22/eD/CITIP/")]
    public enum TKodFormularza_CIT_IP {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("CIT/IP")]
        CITIP,
    }
}
