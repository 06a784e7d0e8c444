using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace JPKBramka.CIT_8_31_OLD {
	[GeneratedCode("xsd", "4.6.1590.0")]
	[Serializable()]
	[DesignerCategory("code")]
	[XmlType(AnonymousType=true, Namespace="http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/03/22/eD/CIT8S/")]
	[DebuggerStepThrough()]
	public  partial class Zalacznik_CIT_8SPozycjeSzczegoloweP_D {
		
		private string p_D29Field;
		
		private System.DateTime p_D30Field;
		
		private decimal p_D31Field;
		
		private string typField;
		
		public Zalacznik_CIT_8SPozycjeSzczegoloweP_D() {
			this.typField = "G";
		}
		
		[XmlElement(DataType="token")]
		public string P_D29 {
			get {
				return this.p_D29Field;
			}
			set {
				this.p_D29Field = value;
			}
		}
		
		[XmlElement(DataType="date")]
		public System.DateTime P_D30 {
			get {
				return this.p_D30Field;
			}
			set {
				this.p_D30Field = value;
			}
		}
		
		public decimal P_D31 {
			get {
				return this.p_D31Field;
			}
			set {
				this.p_D31Field = value;
			}
		}
		
		[XmlAttribute()]
		public string typ {
			get {
				return this.typField;
			}
			set {
				this.typField = value;
			}
		}
	}
	
	[GeneratedCode("xsd", "4.6.1590.0")]
	[Serializable()]
	[DesignerCategory("code")]
	[XmlType(AnonymousType=true, Namespace="http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/03/22/eD/CIT8S/")]
	[DebuggerStepThrough()]
	public  partial class Zalacznik_CIT_8SPozycjeSzczegoloweP_E {
		
		private string p_E33Field;
		
		private System.DateTime p_E34Field;
		
		private decimal p_E35Field;
		
		private bool p_E35FieldSpecified;
		
		private decimal p_E36Field;
		
		private bool p_E36FieldSpecified;
		
		private decimal p_E37Field;
		
		private bool p_E37FieldSpecified;
		
		private string typField;
		
		public Zalacznik_CIT_8SPozycjeSzczegoloweP_E() {
			this.typField = "G";
		}
		
		[XmlElement(DataType="token")]
		public string P_E33 {
			get {
				return this.p_E33Field;
			}
			set {
				this.p_E33Field = value;
			}
		}
		
		[XmlElement(DataType="date")]
		public System.DateTime P_E34 {
			get {
				return this.p_E34Field;
			}
			set {
				this.p_E34Field = value;
			}
		}
		
		public decimal P_E35 {
			get {
				return this.p_E35Field;
			}
			set {
				this.p_E35Field = value;
			}
		}
		
		[XmlIgnore()]
		public bool P_E35Specified {
			get {
				return this.p_E35FieldSpecified;
			}
			set {
				this.p_E35FieldSpecified = value;
			}
		}
		
		public decimal P_E36 {
			get {
				return this.p_E36Field;
			}
			set {
				this.p_E36Field = value;
			}
		}
		
		[XmlIgnore()]
		public bool P_E36Specified {
			get {
				return this.p_E36FieldSpecified;
			}
			set {
				this.p_E36FieldSpecified = value;
			}
		}
		
		public decimal P_E37 {
			get {
				return this.p_E37Field;
			}
			set {
				this.p_E37Field = value;
			}
		}
		
		[XmlIgnore()]
		public bool P_E37Specified {
			get {
				return this.p_E37FieldSpecified;
			}
			set {
				this.p_E37FieldSpecified = value;
			}
		}
		
		[XmlAttribute()]
		public string typ {
			get {
				return this.typField;
			}
			set {
				this.typField = value;
			}
		}
	}
	
	[GeneratedCode("xsd", "4.6.1590.0")]
	[Serializable()]
	[DesignerCategory("code")]
	[XmlType(AnonymousType=true, Namespace="http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/03/22/eD/CIT8SP/")]
	[XmlRoot(Namespace="http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/03/22/eD/CIT8SP/", IsNullable=false)]
	[DebuggerStepThrough()]
	public  partial class Zalacznik_CIT_8SP {
		
		private TNaglowek_CIT_8SP naglowekField;
		
		private Zalacznik_CIT_8SPPozycjeSzczegolowe pozycjeSzczegoloweField;
		
		public TNaglowek_CIT_8SP Naglowek {
			get {
				return this.naglowekField;
			}
			set {
				this.naglowekField = value;
			}
		}
		
		public Zalacznik_CIT_8SPPozycjeSzczegolowe PozycjeSzczegolowe {
			get {
				return this.pozycjeSzczegoloweField;
			}
			set {
				this.pozycjeSzczegoloweField = value;
			}
		}
	}
	
	[GeneratedCode("xsd", "4.6.1590.0")]
	[Serializable()]
	[DesignerCategory("code")]
	[XmlType(Namespace="http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/03/22/eD/CIT8SP/")]
	[DebuggerStepThrough()]
	public  partial class TNaglowek_CIT_8SP {
		
		private TNaglowek_CIT_8SPKodFormularza kodFormularzaField;
		
		private sbyte wariantFormularzaField;
		
		private TNaglowek_CIT_8SPOkresOd okresOdField;
		
		private TNaglowek_CIT_8SPOkresDo okresDoField;
		
		public TNaglowek_CIT_8SPKodFormularza KodFormularza {
			get {
				return this.kodFormularzaField;
			}
			set {
				this.kodFormularzaField = value;
			}
		}
		
		public sbyte WariantFormularza {
			get {
				return this.wariantFormularzaField;
			}
			set {
				this.wariantFormularzaField = value;
			}
		}
		
		public TNaglowek_CIT_8SPOkresOd OkresOd {
			get {
				return this.okresOdField;
			}
			set {
				this.okresOdField = value;
			}
		}
		
		public TNaglowek_CIT_8SPOkresDo OkresDo {
			get {
				return this.okresDoField;
			}
			set {
				this.okresDoField = value;
			}
		}
	}
	
	[GeneratedCode("xsd", "4.6.1590.0")]
	[Serializable()]
	[DesignerCategory("code")]
	[XmlType(AnonymousType=true, Namespace="http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/03/22/eD/CIT8SP/")]
	[DebuggerStepThrough()]
	public  partial class TNaglowek_CIT_8SPKodFormularza {
		
		private string kodSystemowyField;
		
		private string wersjaSchemyField;
		
		private TKodFormularza_CIT_8SP valueField;
		
		public TNaglowek_CIT_8SPKodFormularza() {
			this.kodSystemowyField = "CIT8SP (5)";
			this.wersjaSchemyField = "3-0E";
		}
		
		[XmlAttribute()]
		public string kodSystemowy {
			get {
				return this.kodSystemowyField;
			}
			set {
				this.kodSystemowyField = value;
			}
		}
		
		[XmlAttribute()]
		public string wersjaSchemy {
			get {
				return this.wersjaSchemyField;
			}
			set {
				this.wersjaSchemyField = value;
			}
		}
		
		[XmlText()]
		public TKodFormularza_CIT_8SP Value {
			get {
				return this.valueField;
			}
			set {
				this.valueField = value;
			}
		}
	}
	
	[GeneratedCode("xsd", "4.6.1590.0")]
	[Serializable()]
	[DesignerCategory("code")]
	[XmlType(AnonymousType=true, Namespace="http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/03/22/eD/CIT8SP/")]
	[DebuggerStepThrough()]
	public  partial class TNaglowek_CIT_8SPOkresOd {
		
		private string pozField;
		
		private System.DateTime valueField;
		
		public TNaglowek_CIT_8SPOkresOd() {
			this.pozField = "P_4";
		}
		
		[XmlAttribute()]
		public string poz {
			get {
				return this.pozField;
			}
			set {
				this.pozField = value;
			}
		}
		
		[XmlText(DataType="date")]
		public System.DateTime Value {
			get {
				return this.valueField;
			}
			set {
				this.valueField = value;
			}
		}
	}
	
	[GeneratedCode("xsd", "4.6.1590.0")]
	[Serializable()]
	[DesignerCategory("code")]
	[XmlType(AnonymousType=true, Namespace="http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/03/22/eD/CIT8SP/")]
	[DebuggerStepThrough()]
	public  partial class TNaglowek_CIT_8SPOkresDo {
		
		private string pozField;
		
		private System.DateTime valueField;
		
		public TNaglowek_CIT_8SPOkresDo() {
			this.pozField = "P_5";
		}
		
		[XmlAttribute()]
		public string poz {
			get {
				return this.pozField;
			}
			set {
				this.pozField = value;
			}
		}
		
		[XmlText(DataType="date")]
		public System.DateTime Value {
			get {
				return this.valueField;
			}
			set {
				this.valueField = value;
			}
		}
	}
	
	[GeneratedCode("xsd", "4.6.1590.0")]
	[Serializable()]
	[DesignerCategory("code")]
	[XmlType(AnonymousType=true, Namespace="http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/03/22/eD/CIT8SP/")]
	[DebuggerStepThrough()]
	public  partial class Zalacznik_CIT_8SPPozycjeSzczegolowe {
		
		private Zalacznik_CIT_8SPPozycjeSzczegoloweP_B[] p_BField;
		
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
		
		private decimal p_29Field;
		
		private bool p_29FieldSpecified;
		
		private decimal p_30Field;
		
		private bool p_30FieldSpecified;
		
		private decimal p_31Field;
		
		private bool p_31FieldSpecified;
		
		private Zalacznik_CIT_8SPPozycjeSzczegoloweP_D[] p_DField;
		
		private decimal p_35Field;
		
		private Zalacznik_CIT_8SPPozycjeSzczegoloweP_E[] p_EField;
		
		private decimal p_41Field;
		
		private decimal p_42Field;
		
		private string p_43Field;
		
		[XmlElement("P_B")]
		public Zalacznik_CIT_8SPPozycjeSzczegoloweP_B[] P_B {
			get {
				return this.p_BField;
			}
			set {
				this.p_BField = value;
			}
		}
		
		public decimal P_22 {
			get {
				return this.p_22Field;
			}
			set {
				this.p_22Field = value;
			}
		}
		
		[XmlIgnore()]
		public bool P_22Specified {
			get {
				return this.p_22FieldSpecified;
			}
			set {
				this.p_22FieldSpecified = value;
			}
		}
		
		public decimal P_23 {
			get {
				return this.p_23Field;
			}
			set {
				this.p_23Field = value;
			}
		}
		
		[XmlIgnore()]
		public bool P_23Specified {
			get {
				return this.p_23FieldSpecified;
			}
			set {
				this.p_23FieldSpecified = value;
			}
		}
		
		public decimal P_24 {
			get {
				return this.p_24Field;
			}
			set {
				this.p_24Field = value;
			}
		}
		
		[XmlIgnore()]
		public bool P_24Specified {
			get {
				return this.p_24FieldSpecified;
			}
			set {
				this.p_24FieldSpecified = value;
			}
		}
		
		public decimal P_25 {
			get {
				return this.p_25Field;
			}
			set {
				this.p_25Field = value;
			}
		}
		
		[XmlIgnore()]
		public bool P_25Specified {
			get {
				return this.p_25FieldSpecified;
			}
			set {
				this.p_25FieldSpecified = value;
			}
		}
		
		public decimal P_26 {
			get {
				return this.p_26Field;
			}
			set {
				this.p_26Field = value;
			}
		}
		
		[XmlIgnore()]
		public bool P_26Specified {
			get {
				return this.p_26FieldSpecified;
			}
			set {
				this.p_26FieldSpecified = value;
			}
		}
		
		public decimal P_27 {
			get {
				return this.p_27Field;
			}
			set {
				this.p_27Field = value;
			}
		}
		
		[XmlIgnore()]
		public bool P_27Specified {
			get {
				return this.p_27FieldSpecified;
			}
			set {
				this.p_27FieldSpecified = value;
			}
		}
		
		public decimal P_28 {
			get {
				return this.p_28Field;
			}
			set {
				this.p_28Field = value;
			}
		}
		
		[XmlIgnore()]
		public bool P_28Specified {
			get {
				return this.p_28FieldSpecified;
			}
			set {
				this.p_28FieldSpecified = value;
			}
		}
		
		public decimal P_29 {
			get {
				return this.p_29Field;
			}
			set {
				this.p_29Field = value;
			}
		}
		
		[XmlIgnore()]
		public bool P_29Specified {
			get {
				return this.p_29FieldSpecified;
			}
			set {
				this.p_29FieldSpecified = value;
			}
		}
		
		public decimal P_30 {
			get {
				return this.p_30Field;
			}
			set {
				this.p_30Field = value;
			}
		}
		
		[XmlIgnore()]
		public bool P_30Specified {
			get {
				return this.p_30FieldSpecified;
			}
			set {
				this.p_30FieldSpecified = value;
			}
		}
		
		public decimal P_31 {
			get {
				return this.p_31Field;
			}
			set {
				this.p_31Field = value;
			}
		}
		
		[XmlIgnore()]
		public bool P_31Specified {
			get {
				return this.p_31FieldSpecified;
			}
			set {
				this.p_31FieldSpecified = value;
			}
		}
		
		[XmlElement("P_D")]
		public Zalacznik_CIT_8SPPozycjeSzczegoloweP_D[] P_D {
			get {
				return this.p_DField;
			}
			set {
				this.p_DField = value;
			}
		}
		
		public decimal P_35 {
			get {
				return this.p_35Field;
			}
			set {
				this.p_35Field = value;
			}
		}
		
		[XmlElement("P_E")]
		public Zalacznik_CIT_8SPPozycjeSzczegoloweP_E[] P_E {
			get {
				return this.p_EField;
			}
			set {
				this.p_EField = value;
			}
		}
		
		public decimal P_41 {
			get {
				return this.p_41Field;
			}
			set {
				this.p_41Field = value;
			}
		}
		
		public decimal P_42 {
			get {
				return this.p_42Field;
			}
			set {
				this.p_42Field = value;
			}
		}
		
		[XmlElement(DataType="token")]
		public string P_43 {
			get {
				return this.p_43Field;
			}
			set {
				this.p_43Field = value;
			}
		}
	}
	
	[GeneratedCode("xsd", "4.6.1590.0")]
	[Serializable()]
	[DesignerCategory("code")]
	[XmlType(AnonymousType=true, Namespace="http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/03/22/eD/CIT8SP/")]
	[DebuggerStepThrough()]
	public  partial class Zalacznik_CIT_8SPPozycjeSzczegoloweP_B {
		
		private string p_B8Field;
		
		private System.DateTime p_B9Field;
		
		private System.DateTime p_B10Field;
		
		private string p_B11Field;
		
		private string p_B12Field;
		
		private decimal p_B13Field;
		
		private decimal p_B14Field;
		
		private decimal p_B15Field;
		
		private decimal p_B16Field;
		
		private decimal p_B17Field;
		
		private decimal p_B18Field;
		
		private decimal p_B19Field;
		
		private decimal p_B20Field;
		
		private decimal p_B21Field;
		
		private string typField;
		
		public Zalacznik_CIT_8SPPozycjeSzczegoloweP_B() {
			this.typField = "G";
		}
		
		[XmlElement(DataType="token")]
		public string P_B8 {
			get {
				return this.p_B8Field;
			}
			set {
				this.p_B8Field = value;
			}
		}
		
		[XmlElement(DataType="date")]
		public System.DateTime P_B9 {
			get {
				return this.p_B9Field;
			}
			set {
				this.p_B9Field = value;
			}
		}
		
		[XmlElement(DataType="date")]
		public System.DateTime P_B10 {
			get {
				return this.p_B10Field;
			}
			set {
				this.p_B10Field = value;
			}
		}
		
		[XmlElement(DataType="token")]
		public string P_B11 {
			get {
				return this.p_B11Field;
			}
			set {
				this.p_B11Field = value;
			}
		}
		
		public string P_B12 {
			get {
				return this.p_B12Field;
			}
			set {
				this.p_B12Field = value;
			}
		}
		
		public decimal P_B13 {
			get {
				return this.p_B13Field;
			}
			set {
				this.p_B13Field = value;
			}
		}
		
		public decimal P_B14 {
			get {
				return this.p_B14Field;
			}
			set {
				this.p_B14Field = value;
			}
		}
		
		public decimal P_B15 {
			get {
				return this.p_B15Field;
			}
			set {
				this.p_B15Field = value;
			}
		}
		
		public decimal P_B16 {
			get {
				return this.p_B16Field;
			}
			set {
				this.p_B16Field = value;
			}
		}
		
		public decimal P_B17 {
			get {
				return this.p_B17Field;
			}
			set {
				this.p_B17Field = value;
			}
		}
		
		public decimal P_B18 {
			get {
				return this.p_B18Field;
			}
			set {
				this.p_B18Field = value;
			}
		}
		
		public decimal P_B19 {
			get {
				return this.p_B19Field;
			}
			set {
				this.p_B19Field = value;
			}
		}
		
		public decimal P_B20 {
			get {
				return this.p_B20Field;
			}
			set {
				this.p_B20Field = value;
			}
		}
		
		public decimal P_B21 {
			get {
				return this.p_B21Field;
			}
			set {
				this.p_B21Field = value;
			}
		}
		
		[XmlAttribute()]
		public string typ {
			get {
				return this.typField;
			}
			set {
				this.typField = value;
			}
		}
	}
	
	[GeneratedCode("xsd", "4.6.1590.0")]
	[Serializable()]
	[DesignerCategory("code")]
	[XmlType(AnonymousType=true, Namespace="http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/03/22/eD/CIT8SP/")]
	[DebuggerStepThrough()]
	public  partial class Zalacznik_CIT_8SPPozycjeSzczegoloweP_D {
		
		private string p_D32Field;
		
		private System.DateTime p_D33Field;
		
		private decimal p_D34Field;
		
		private string typField;
		
		public Zalacznik_CIT_8SPPozycjeSzczegoloweP_D() {
			this.typField = "G";
		}
		
		[XmlElement(DataType="token")]
		public string P_D32 {
			get {
				return this.p_D32Field;
			}
			set {
				this.p_D32Field = value;
			}
		}
		
		[XmlElement(DataType="date")]
		public System.DateTime P_D33 {
			get {
				return this.p_D33Field;
			}
			set {
				this.p_D33Field = value;
			}
		}
		
		public decimal P_D34 {
			get {
				return this.p_D34Field;
			}
			set {
				this.p_D34Field = value;
			}
		}
		
		[XmlAttribute()]
		public string typ {
			get {
				return this.typField;
			}
			set {
				this.typField = value;
			}
		}
	}
	
	[GeneratedCode("xsd", "4.6.1590.0")]
	[Serializable()]
	[DesignerCategory("code")]
	[XmlType(AnonymousType=true, Namespace="http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/03/22/eD/CIT8SP/")]
	[DebuggerStepThrough()]
	public  partial class Zalacznik_CIT_8SPPozycjeSzczegoloweP_E {
		
		private string p_E36Field;
		
		private System.DateTime p_E37Field;
		
		private decimal p_E38Field;
		
		private bool p_E38FieldSpecified;
		
		private decimal p_E39Field;
		
		private bool p_E39FieldSpecified;
		
		private decimal p_E40Field;
		
		private bool p_E40FieldSpecified;
		
		private string typField;
		
		public Zalacznik_CIT_8SPPozycjeSzczegoloweP_E() {
			this.typField = "G";
		}
		
		[XmlElement(DataType="token")]
		public string P_E36 {
			get {
				return this.p_E36Field;
			}
			set {
				this.p_E36Field = value;
			}
		}
		
		[XmlElement(DataType="date")]
		public System.DateTime P_E37 {
			get {
				return this.p_E37Field;
			}
			set {
				this.p_E37Field = value;
			}
		}
		
		public decimal P_E38 {
			get {
				return this.p_E38Field;
			}
			set {
				this.p_E38Field = value;
			}
		}
		
		[XmlIgnore()]
		public bool P_E38Specified {
			get {
				return this.p_E38FieldSpecified;
			}
			set {
				this.p_E38FieldSpecified = value;
			}
		}
		
		public decimal P_E39 {
			get {
				return this.p_E39Field;
			}
			set {
				this.p_E39Field = value;
			}
		}
		
		[XmlIgnore()]
		public bool P_E39Specified {
			get {
				return this.p_E39FieldSpecified;
			}
			set {
				this.p_E39FieldSpecified = value;
			}
		}
		
		public decimal P_E40 {
			get {
				return this.p_E40Field;
			}
			set {
				this.p_E40Field = value;
			}
		}
		
		[XmlIgnore()]
		public bool P_E40Specified {
			get {
				return this.p_E40FieldSpecified;
			}
			set {
				this.p_E40FieldSpecified = value;
			}
		}
		
		[XmlAttribute()]
		public string typ {
			get {
				return this.typField;
			}
			set {
				this.typField = value;
			}
		}
	}
}
