namespace JPKBramka.CIT_8_31_OLD
{

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/03/22/eD/CITPM/")]
    public partial class TNaglowek_CIT_PM
    {

        private TNaglowek_CIT_PMKodFormularza kodFormularzaField;

        private sbyte wariantFormularzaField;

        private TNaglowek_CIT_PMOkresOd okresOdField;

        private TNaglowek_CIT_PMOkresDo okresDoField;

        public TNaglowek_CIT_PM()
        {
            this.wariantFormularzaField = ((sbyte)(1));
        }

        public TNaglowek_CIT_PMKodFormularza KodFormularza
        {
            get
            {
                return this.kodFormularzaField;
            }
            set
            {
                this.kodFormularzaField = value;
            }
        }

        public sbyte WariantFormularza
        {
            get
            {
                return this.wariantFormularzaField;
            }
            set
            {
                this.wariantFormularzaField = value;
            }
        }

        public TNaglowek_CIT_PMOkresOd OkresOd
        {
            get
            {
                return this.okresOdField;
            }
            set
            {
                this.okresOdField = value;
            }
        }

        public TNaglowek_CIT_PMOkresDo OkresDo
        {
            get
            {
                return this.okresDoField;
            }
            set
            {
                this.okresDoField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/03/22/eD/CITPM/")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
    public partial class TNaglowek_CIT_PMKodFormularza
    {

        private string kodSystemowyField;

        private string wersjaSchemyField;

        private TKodFormularza_CIT_PM valueField;

        public TNaglowek_CIT_PMKodFormularza()
        {
            this.kodSystemowyField = "CIT/PM (1)";
            this.wersjaSchemyField = "4-0E";
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string kodSystemowy
        {
            get
            {
                return this.kodSystemowyField;
            }
            set
            {
                this.kodSystemowyField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string wersjaSchemy
        {
            get
            {
                return this.wersjaSchemyField;
            }
            set
            {
                this.wersjaSchemyField = value;
            }
        }

        [System.Xml.Serialization.XmlTextAttribute()]
        public TKodFormularza_CIT_PM Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/03/22/eD/CITPM/")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class TNaglowek_CIT_PMOkresOd
    {

        private string pozField;

        private System.DateTime valueField;

        public TNaglowek_CIT_PMOkresOd()
        {
            this.pozField = "P_4";
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string poz
        {
            get
            {
                return this.pozField;
            }
            set
            {
                this.pozField = value;
            }
        }

        [System.Xml.Serialization.XmlTextAttribute(DataType = "date")]
        public System.DateTime Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/03/22/eD/CITPM/")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
    public partial class TNaglowek_CIT_PMOkresDo
    {

        private string pozField;

        private System.DateTime valueField;

        public TNaglowek_CIT_PMOkresDo()
        {
            this.pozField = "P_5";
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string poz
        {
            get
            {
                return this.pozField;
            }
            set
            {
                this.pozField = value;
            }
        }

        [System.Xml.Serialization.XmlTextAttribute(DataType = "date")]
        public System.DateTime Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/03/22/eD/CITPM/")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class Zalacznik_CIT_PMPozycjeSzczegolowe
    {

        private string p_6Field;

        private TKodKraju p_8Field;

        private Zalacznik_CIT_PMPozycjeSzczegoloweP_C[] p_CField;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "nonNegativeInteger")]
        public string P_6
        {
            get
            {
                return this.p_6Field;
            }
            set
            {
                this.p_6Field = value;
            }
        }

        public TKodKraju P_8
        {
            get
            {
                return this.p_8Field;
            }
            set
            {
                this.p_8Field = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("P_C")]
        public Zalacznik_CIT_PMPozycjeSzczegoloweP_C[] P_C
        {
            get
            {
                return this.p_CField;
            }
            set
            {
                this.p_CField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/03/22/eD/CITPM/")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class Zalacznik_CIT_PMPozycjeSzczegoloweP_C
    {

        private string p_C10Field;

        private System.DateTime p_C11Field;

        private decimal p_C12Field;

        private System.DateTime p_C13Field;

        private bool p_C13FieldSpecified;

        private System.DateTime p_C14Field;

        private bool p_C14FieldSpecified;

        private string typField;

        public Zalacznik_CIT_PMPozycjeSzczegoloweP_C()
        {
            this.typField = "G";
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string P_C10
        {
            get
            {
                return this.p_C10Field;
            }
            set
            {
                this.p_C10Field = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType = "date")]
        public System.DateTime P_C11
        {
            get
            {
                return this.p_C11Field;
            }
            set
            {
                this.p_C11Field = value;
            }
        }

        public decimal P_C12
        {
            get
            {
                return this.p_C12Field;
            }
            set
            {
                this.p_C12Field = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType = "date")]
        public System.DateTime P_C13
        {
            get
            {
                return this.p_C13Field;
            }
            set
            {
                this.p_C13Field = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool P_C13Specified
        {
            get
            {
                return this.p_C13FieldSpecified;
            }
            set
            {
                this.p_C13FieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType = "date")]
        public System.DateTime P_C14
        {
            get
            {
                return this.p_C14Field;
            }
            set
            {
                this.p_C14Field = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool P_C14Specified
        {
            get
            {
                return this.p_C14FieldSpecified;
            }
            set
            {
                this.p_C14FieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string typ
        {
            get
            {
                return this.typField;
            }
            set
            {
                this.typField = value;
            }
        }
    }
}
