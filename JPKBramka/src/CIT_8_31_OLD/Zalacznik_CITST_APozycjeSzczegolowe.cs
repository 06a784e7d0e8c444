namespace JPKBramka.CIT_8_31_OLD {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/03/22/eD/CITSTA/")]
    public class Zalacznik_CITST_APozycjeSzczegolowe {
        
        private sbyte p_2AField;
        
        private bool p_2AFieldSpecified;
        
        private Zalacznik_CITST_APozycjeSzczegoloweP_B1[] p_B1Field;

        /// <remarks/>
        public sbyte P_2A {
            get {
                return this.p_2AField;
            }
            set {
                this.p_2AField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool P_2ASpecified {
            get {
                return this.p_2AFieldSpecified;
            }
            set {
                this.p_2AFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("P_B1")]
        public Zalacznik_CITST_APozycjeSzczegoloweP_B1[] P_B1 {
            get {
                return this.p_B1Field;
            }
            set {
                this.p_B1Field = value;
            }
        }
    }
}
