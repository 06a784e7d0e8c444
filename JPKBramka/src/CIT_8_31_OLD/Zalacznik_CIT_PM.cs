namespace JPKBramka.CIT_8_31_OLD {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/03/22/eD/CITPM/", IsNullable = false)]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/03/22/eD/CITPM/")]
    public class Zalacznik_CIT_PM {
        private TNaglowek_CIT_PM naglowekField;

        private Zalacznik_CIT_PMPozycjeSzczegolowe pozycjeSzczegoloweField;

        public TNaglowek_CIT_PM Naglowek {
            get {
                return this.naglowekField;
            }
            set {
                this.naglowekField = value;
            }
        }

        public Zalacznik_CIT_PMPozycjeSzczegolowe PozycjeSzczegolowe {
            get {
                return this.pozycjeSzczegoloweField;
            }
            set {
                this.pozycjeSzczegoloweField = value;
            }
        }
    }
}
