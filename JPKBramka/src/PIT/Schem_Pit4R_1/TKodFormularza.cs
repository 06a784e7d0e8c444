namespace JPKBramka.PIT.Schem_Pit4R_1
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://crd.gov.pl/wzor/2021/04/02/10568/")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
    public enum TKodFormularza {

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("PIT-4R")]
        PIT4R,
    }
}
