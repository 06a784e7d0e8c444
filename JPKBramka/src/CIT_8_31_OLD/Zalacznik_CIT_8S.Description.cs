namespace JPKBramka.CIT_8_31_OLD
{

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/03/22/eD/CIT8S/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/03/22/eD/CIT8S/", IsNullable = false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
    public partial class Zalacznik_CIT_8S
    {

        private TNaglowek_CIT_8S naglowekField;

        private Zalacznik_CIT_8SPozycjeSzczegolowe pozycjeSzczegoloweField;

        public TNaglowek_CIT_8S Naglowek
        {
            get
            {
                return this.naglowekField;
            }
            set
            {
                this.naglowekField = value;
            }
        }

        public Zalacznik_CIT_8SPozycjeSzczegolowe PozycjeSzczegolowe
        {
            get
            {
                return this.pozycjeSzczegoloweField;
            }
            set
            {
                this.pozycjeSzczegoloweField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/03/22/eD/CIT8S/")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
    public partial class TNaglowek_CIT_8S
    {

        private TNaglowek_CIT_8SKodFormularza kodFormularzaField;

        private sbyte wariantFormularzaField;

        private TNaglowek_CIT_8SOkresOd okresOdField;

        private TNaglowek_CIT_8SOkresDo okresDoField;

        public TNaglowek_CIT_8SKodFormularza KodFormularza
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

        public TNaglowek_CIT_8SOkresOd OkresOd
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

        public TNaglowek_CIT_8SOkresDo OkresDo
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
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/03/22/eD/CIT8S/")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class TNaglowek_CIT_8SKodFormularza
    {

        private string kodSystemowyField;

        private string wersjaSchemyField;

        private TKodFormularza_CIT_8S valueField;

        public TNaglowek_CIT_8SKodFormularza()
        {
            this.kodSystemowyField = "CIT/8S (5)";
            this.wersjaSchemyField = "3-0E";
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
        public TKodFormularza_CIT_8S Value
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
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/03/22/eD/CIT8S/")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class TNaglowek_CIT_8SOkresOd
    {

        private string pozField;

        private System.DateTime valueField;

        public TNaglowek_CIT_8SOkresOd()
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
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/03/22/eD/CIT8S/")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class TNaglowek_CIT_8SOkresDo
    {

        private string pozField;

        private System.DateTime valueField;

        public TNaglowek_CIT_8SOkresDo()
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
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/03/22/eD/CIT8S/")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class Zalacznik_CIT_8SPozycjeSzczegolowe
    {

        private Zalacznik_CIT_8SPozycjeSzczegoloweP_B[] p_BField;

        private decimal p_19Field;

        private bool p_19FieldSpecified;

        private decimal p_20Field;

        private bool p_20FieldSpecified;

        private decimal p_21Field;

        private bool p_21FieldSpecified;

        private decimal p_22Field;

        private bool p_22FieldSpecified;

        private decimal p_23Field;

        private bool p_23FieldSpecified;

        private decimal p_24Field;

        private bool p_24FieldSpecified;

        private decimal p_25Field;

        private bool p_25FieldSpecified;

        private decimal p_26Field;

        private bool p_26FieldSpecified;

        private decimal p_27Field;

        private bool p_27FieldSpecified;

        private decimal p_28Field;

        private bool p_28FieldSpecified;

        private Zalacznik_CIT_8SPozycjeSzczegoloweP_D[] p_DField;

        private decimal p_32Field;

        private Zalacznik_CIT_8SPozycjeSzczegoloweP_E[] p_EField;

        private decimal p_38Field;

        private decimal p_39Field;

        private string p_40Field;

        [System.Xml.Serialization.XmlElementAttribute("P_B")]
        public Zalacznik_CIT_8SPozycjeSzczegoloweP_B[] P_B
        {
            get
            {
                return this.p_BField;
            }
            set
            {
                this.p_BField = value;
            }
        }

        public decimal P_19
        {
            get
            {
                return this.p_19Field;
            }
            set
            {
                this.p_19Field = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool P_19Specified
        {
            get
            {
                return this.p_19FieldSpecified;
            }
            set
            {
                this.p_19FieldSpecified = value;
            }
        }

        public decimal P_20
        {
            get
            {
                return this.p_20Field;
            }
            set
            {
                this.p_20Field = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool P_20Specified
        {
            get
            {
                return this.p_20FieldSpecified;
            }
            set
            {
                this.p_20FieldSpecified = value;
            }
        }

        public decimal P_21
        {
            get
            {
                return this.p_21Field;
            }
            set
            {
                this.p_21Field = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool P_21Specified
        {
            get
            {
                return this.p_21FieldSpecified;
            }
            set
            {
                this.p_21FieldSpecified = value;
            }
        }

        public decimal P_22
        {
            get
            {
                return this.p_22Field;
            }
            set
            {
                this.p_22Field = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool P_22Specified
        {
            get
            {
                return this.p_22FieldSpecified;
            }
            set
            {
                this.p_22FieldSpecified = value;
            }
        }

        public decimal P_23
        {
            get
            {
                return this.p_23Field;
            }
            set
            {
                this.p_23Field = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool P_23Specified
        {
            get
            {
                return this.p_23FieldSpecified;
            }
            set
            {
                this.p_23FieldSpecified = value;
            }
        }

        public decimal P_24
        {
            get
            {
                return this.p_24Field;
            }
            set
            {
                this.p_24Field = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool P_24Specified
        {
            get
            {
                return this.p_24FieldSpecified;
            }
            set
            {
                this.p_24FieldSpecified = value;
            }
        }

        public decimal P_25
        {
            get
            {
                return this.p_25Field;
            }
            set
            {
                this.p_25Field = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool P_25Specified
        {
            get
            {
                return this.p_25FieldSpecified;
            }
            set
            {
                this.p_25FieldSpecified = value;
            }
        }

        public decimal P_26
        {
            get
            {
                return this.p_26Field;
            }
            set
            {
                this.p_26Field = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool P_26Specified
        {
            get
            {
                return this.p_26FieldSpecified;
            }
            set
            {
                this.p_26FieldSpecified = value;
            }
        }

        public decimal P_27
        {
            get
            {
                return this.p_27Field;
            }
            set
            {
                this.p_27Field = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool P_27Specified
        {
            get
            {
                return this.p_27FieldSpecified;
            }
            set
            {
                this.p_27FieldSpecified = value;
            }
        }

        public decimal P_28
        {
            get
            {
                return this.p_28Field;
            }
            set
            {
                this.p_28Field = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool P_28Specified
        {
            get
            {
                return this.p_28FieldSpecified;
            }
            set
            {
                this.p_28FieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("P_D")]
        public Zalacznik_CIT_8SPozycjeSzczegoloweP_D[] P_D
        {
            get
            {
                return this.p_DField;
            }
            set
            {
                this.p_DField = value;
            }
        }

        public decimal P_32
        {
            get
            {
                return this.p_32Field;
            }
            set
            {
                this.p_32Field = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("P_E")]
        public Zalacznik_CIT_8SPozycjeSzczegoloweP_E[] P_E
        {
            get
            {
                return this.p_EField;
            }
            set
            {
                this.p_EField = value;
            }
        }

        public decimal P_38
        {
            get
            {
                return this.p_38Field;
            }
            set
            {
                this.p_38Field = value;
            }
        }

        public decimal P_39
        {
            get
            {
                return this.p_39Field;
            }
            set
            {
                this.p_39Field = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string P_40
        {
            get
            {
                return this.p_40Field;
            }
            set
            {
                this.p_40Field = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/03/22/eD/CIT8S/")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
    public partial class Zalacznik_CIT_8SPozycjeSzczegoloweP_B
    {

        private string p_B8Field;

        private System.DateTime p_B9Field;

        private System.DateTime p_B10Field;

        private decimal p_B11Field;

        private decimal p_B12Field;

        private decimal p_B13Field;

        private decimal p_B14Field;

        private decimal p_B15Field;

        private decimal p_B16Field;

        private decimal p_B17Field;

        private decimal p_B18Field;

        private string typField;

        public Zalacznik_CIT_8SPozycjeSzczegoloweP_B()
        {
            this.typField = "G";
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string P_B8
        {
            get
            {
                return this.p_B8Field;
            }
            set
            {
                this.p_B8Field = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType = "date")]
        public System.DateTime P_B9
        {
            get
            {
                return this.p_B9Field;
            }
            set
            {
                this.p_B9Field = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType = "date")]
        public System.DateTime P_B10
        {
            get
            {
                return this.p_B10Field;
            }
            set
            {
                this.p_B10Field = value;
            }
        }

        public decimal P_B11
        {
            get
            {
                return this.p_B11Field;
            }
            set
            {
                this.p_B11Field = value;
            }
        }

        public decimal P_B12
        {
            get
            {
                return this.p_B12Field;
            }
            set
            {
                this.p_B12Field = value;
            }
        }

        public decimal P_B13
        {
            get
            {
                return this.p_B13Field;
            }
            set
            {
                this.p_B13Field = value;
            }
        }

        public decimal P_B14
        {
            get
            {
                return this.p_B14Field;
            }
            set
            {
                this.p_B14Field = value;
            }
        }

        public decimal P_B15
        {
            get
            {
                return this.p_B15Field;
            }
            set
            {
                this.p_B15Field = value;
            }
        }

        public decimal P_B16
        {
            get
            {
                return this.p_B16Field;
            }
            set
            {
                this.p_B16Field = value;
            }
        }

        public decimal P_B17
        {
            get
            {
                return this.p_B17Field;
            }
            set
            {
                this.p_B17Field = value;
            }
        }

        public decimal P_B18
        {
            get
            {
                return this.p_B18Field;
            }
            set
            {
                this.p_B18Field = value;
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
