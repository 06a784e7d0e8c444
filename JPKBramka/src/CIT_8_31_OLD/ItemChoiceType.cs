namespace JPKBramka.CIT_8_31_OLD
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/03/22/eD/SSER/", IncludeInSchema=false)]
    public enum ItemChoiceType {
        
        /// <remarks/>
        P_45,
        
        /// <remarks/>
        P_46,
    }
}
