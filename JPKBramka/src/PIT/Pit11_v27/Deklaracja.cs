// Model deklaracji PIT-11 (wariant 27) dla PitHelper (JPKBramka.PIT.Logic).
// Nie jest to kopia oficjalnego schematu: mały model w stylu klas xsd.exe, napisany tutaj,
// z nagłówkiem, danymi płatnika i podatnika oraz kilkoma pozycjami P_ (bez przestrzeni nazw XML).
// Nazwy właściwości są w całym drzewie unikalne, bo PitHelper spłaszcza je do jednego słownika.
namespace Allaren.DataModels.PIT.Pit11_v27 {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(IsNullable=false)]
    public partial class Deklaracja {
        
        /// <summary>
        /// Header part of the declaration. It is written as the Naglowek element, and the
        /// serializer writes child elements in the order these four properties are declared, so
        /// moving a property changes the element order in the output XML.
        /// </summary>
        private TNaglowek naglowekField;
        
        /// <summary>
        /// Payer data, written as Podmiot1. If this reference stays null, the serializer leaves the
        /// Podmiot1 element out of the document altogether, and it does not write an empty element.
        /// </summary>
        private DeklaracjaPodmiot1 podmiot1Field;
        
        /// <summary>
        /// Taxpayer data, written as Podmiot2. As with the other reference members, null means the
        /// element is left out.
        /// </summary>
        private DeklaracjaPodmiot2 podmiot2Field;
        
        /// <summary>
        /// The P_ amount positions. Because their properties are decimals and not nullable, a
        /// PozycjeSzczegolowe element that is present always carries all four values, with 0 for
        /// any value that was never set.
        /// </summary>
        private DeklaracjaPozycjeSzczegolowe pozycjeSzczegoloweField;
        
        /// <remarks/>
        public TNaglowek Naglowek {
            get {
                return this.naglowekField;
            }
            set {
                this.naglowekField = value;
            }
        }
        
        /// <remarks/>
        public DeklaracjaPodmiot1 Podmiot1 {
            get {
                return this.podmiot1Field;
            }
            set {
                this.podmiot1Field = value;
            }
        }
        
        /// <remarks/>
        public DeklaracjaPodmiot2 Podmiot2 {
            get {
                return this.podmiot2Field;
            }
            set {
                this.podmiot2Field = value;
            }
        }
        
        /// <remarks/>
        public DeklaracjaPozycjeSzczegolowe PozycjeSzczegolowe {
            get {
                return this.pozycjeSzczegoloweField;
            }
            set {
                this.pozycjeSzczegoloweField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class TNaglowek {
        
        /// <summary>
        /// Holds the XML text of the form code together with its two attributes.
        /// </summary>
        private TNaglowekKodFormularza kodFormularzaField;
        
        /// <summary>
        /// Stored as sbyte, so only values from -128 to 127 fit. The default of 27 set in the
        /// constructor is well inside that range.
        /// </summary>
        private sbyte wariantFormularzaField;
        
        private TNaglowekRok rokField;
        
        private string kodUrzeduField;
        
        /// <summary>
        /// XmlSerializer calls this parameterless constructor when it reads XML. If a document has
        /// no WariantFormularza element, the object keeps 27, and a newly built header also starts
        /// at 27.
        /// </summary>
        public TNaglowek() {
            this.wariantFormularzaField = ((sbyte)(27));
        }
        
        /// <remarks/>
        public TNaglowekKodFormularza KodFormularza {
            get {
                return this.kodFormularzaField;
            }
            set {
                this.kodFormularzaField = value;
            }
        }
        
        /// <remarks/>
        public sbyte WariantFormularza {
            get {
                return this.wariantFormularzaField;
            }
            set {
                this.wariantFormularzaField = value;
            }
        }
        
        /// <remarks/>
        public TNaglowekRok Rok {
            get {
                return this.rokField;
            }
            set {
                this.rokField = value;
            }
        }
        
        /// <remarks/>
        public string KodUrzedu {
            get {
                return this.kodUrzeduField;
            }
            set {
                this.kodUrzeduField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class TNaglowekKodFormularza {
        
        private string kodSystemowyField;
        
        private string wersjaSchemyField;
        
        /// <summary>
        /// An enum with a single member, so the text of this element can only be the one form code.
        /// Reading XML with any other text makes deserialization fail.
        /// </summary>
        private TKodFormularza valueField;
        
        /// <summary>
        /// Presets the kodSystemowy attribute. Code that builds a header without setting it still
        /// writes the PIT-11 variant 27 code, and an incoming document that carries the attribute
        /// overwrites this value.
        /// </summary>
        public TNaglowekKodFormularza() {
            this.kodSystemowyField = "PIT-11 (27)";
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string kodSystemowy {
            get {
                return this.kodSystemowyField;
            }
            set {
                this.kodSystemowyField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string wersjaSchemy {
            // Nothing in this file presets wersjaSchemy, so it stays null unless a caller sets it,
            // and a null string attribute is left out of the output.
            get {
                return this.wersjaSchemyField;
            }
            set {
                this.wersjaSchemyField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlTextAttribute()]
        public TKodFormularza Value {
            // Marked as XML text, so the value goes into the body of the KodFormularza element and
            // not into a child element. Through the XmlEnum mapping, PIT11 is written as "PIT-11".
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class TNaglowekRok {
        
        /// <summary>
        /// Tax year element. Its attribute records which P_ position the year fills.
        /// </summary>
        private string pozField;
        
        private string valueField;
        
        /// <summary>
        /// Presets poz to "P_4" in the same way as the other header defaults: it applies both to
        /// new objects and to XML that omits the attribute.
        /// </summary>
        public TNaglowekRok() {
            this.pozField = "P_4";
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string poz {
            get {
                return this.pozField;
            }
            set {
                this.pozField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlTextAttribute(DataType="gYear")]
        public string Value {
            // Kept as a string but declared as an XML gYear, so a caller supplies the year as its
            // text form, for example "2021". A string that gYear does not accept may make
            // serialization fail.
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class DeklaracjaPodmiot1 {
        
        /// <summary>
        /// Payer identifier, kept as a plain string. The type does not check its format or length.
        /// </summary>
        private string nIPField;
        
        private string pelnaNazwaField;
        
        /// <remarks/>
        public string NIP {
            get {
                return this.nIPField;
            }
            set {
                this.nIPField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="token")]
        public string PelnaNazwa {
            // Declared as an XML token, so the name goes into the XML as the schema's token type
            // and not as a general string.
            get {
                return this.pelnaNazwaField;
            }
            set {
                this.pelnaNazwaField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class DeklaracjaPodmiot2 {
        
        /// <summary>
        /// Taxpayer identifier, also kept as a plain string with no check in this type.
        /// </summary>
        private string pESELField;
        
        private string imiePierwszeField;
        
        private string nazwiskoField;
        
        /// <remarks/>
        public string PESEL {
            get {
                return this.pESELField;
            }
            set {
                this.pESELField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="token")]
        public string ImiePierwsze {
            // First name and surname are both typed as XML tokens, in the same way as PelnaNazwa.
            get {
                return this.imiePierwszeField;
            }
            set {
                this.imiePierwszeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="token")]
        public string Nazwisko {
            get {
                return this.nazwiskoField;
            }
            set {
                this.nazwiskoField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class DeklaracjaPozycjeSzczegolowe {
        
        /// <summary>
        /// The four amount fields are value types, so they start at 0 and are never null.
        /// </summary>
        private decimal p_10Field;
        
        private decimal p_11Field;
        
        private decimal p_12Field;
        
        private decimal p_13Field;
        
        /// <remarks/>
        public decimal P_10 {
            // There is no P_10Specified flag or default-value attribute, so P_10 is always
            // written, even when it is 0. The same holds for P_11 to P_13 below.
            get {
                return this.p_10Field;
            }
            set {
                this.p_10Field = value;
            }
        }
        
        /// <remarks/>
        public decimal P_11 {
            get {
                return this.p_11Field;
            }
            set {
                this.p_11Field = value;
            }
        }
        
        /// <remarks/>
        public decimal P_12 {
            get {
                return this.p_12Field;
            }
            set {
                this.p_12Field = value;
            }
        }
        
        /// <remarks/>
        public decimal P_13 {
            // Last of the P_ positions. Its element comes after P_12 because of the declaration
            // order.
            get {
                return this.p_13Field;
            }
            set {
                this.p_13Field = value;
            }
        }
    }
    
    /// <remarks/>
    [System.SerializableAttribute()]
    public enum TKodFormularza {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("PIT-11")]
        PIT11,
    }
}
