using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace JPKBramka.CIT_8_31_OLD {
	[GeneratedCode("xsd", "4.6.1590.0")]
	[Serializable()]
	[DesignerCategory("code")]
	[XmlType(AnonymousType=true, Namespace="http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/03/22/eD/CITNZI/")]
	[XmlRoot(Namespace="http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/03/22/eD/CITNZI/", IsNullable=false)]
	[DebuggerStepThrough()]
	public partial class Zalacznik_CIT_NZI {
		
		private TNaglowek_CIT_NZI naglowekField;
		
		private Zalacznik_CIT_NZIPozycjeSzczegolowe pozycjeSzczegoloweField;
		
		public TNaglowek_CIT_NZI Naglowek {
			get {
				return this.naglowekField;
			}
			set {
				this.naglowekField = value;
			}
		}
		
		public Zalacznik_CIT_NZIPozycjeSzczegolowe PozycjeSzczegolowe {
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
	[XmlType(Namespace="http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/03/22/eD/CITNZI/")]
	[DebuggerStepThrough()]
	public partial class TNaglowek_CIT_NZI {
		
		private TNaglowek_CIT_NZIKodFormularza kodFormularzaField;
		
		private sbyte wariantFormularzaField;
		
		private TNaglowek_CIT_NZIOkresOd okresOdField;
		
		private TNaglowek_CIT_NZIOkresDo okresDoField;
		
		public TNaglowek_CIT_NZIKodFormularza KodFormularza {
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
		
		public TNaglowek_CIT_NZIOkresOd OkresOd {
			get {
				return this.okresOdField;
			}
			set {
				this.okresOdField = value;
			}
		}
		
		public TNaglowek_CIT_NZIOkresDo OkresDo {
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
	[XmlType(AnonymousType=true, Namespace="http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/03/22/eD/CITNZI/")]
	[DebuggerStepThrough()]
	public partial class TNaglowek_CIT_NZIKodFormularza {
		
		private string kodSystemowyField;
		
		private string wersjaSchemyField;
		
		private TKodFormularza_CIT_NZI valueField;
		
		public TNaglowek_CIT_NZIKodFormularza() {
			this.kodSystemowyField = "CITNZI (2)";
			this.wersjaSchemyField = "5-0E";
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
		public TKodFormularza_CIT_NZI Value {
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
	[XmlType(AnonymousType=true, Namespace="http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/03/22/eD/CITNZI/")]
	[DebuggerStepThrough()]
	public partial class TNaglowek_CIT_NZIOkresOd {
		
		private string pozField;
		
		private System.DateTime valueField;
		
		public TNaglowek_CIT_NZIOkresOd() {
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
	[XmlType(AnonymousType=true, Namespace="http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/03/22/eD/CITNZI/")]
	[DebuggerStepThrough()]
	public partial class TNaglowek_CIT_NZIOkresDo {
		
		private string pozField;
		
		private System.DateTime valueField;
		
		public TNaglowek_CIT_NZIOkresDo() {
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
	[XmlType(AnonymousType=true, Namespace="http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/03/22/eD/CITNZI/")]
	[DebuggerStepThrough()]
	public partial class Zalacznik_CIT_NZIPozycjeSzczegolowe {
		
		private TKodKrajuUE p_8Field;
		
		private Zalacznik_CIT_NZIPozycjeSzczegoloweP_C[] p_CField;
		
		public TKodKrajuUE P_8 {
			get {
				return this.p_8Field;
			}
			set {
				this.p_8Field = value;
			}
		}
		
		[XmlElement("P_C")]
		public Zalacznik_CIT_NZIPozycjeSzczegoloweP_C[] P_C {
			get {
				return this.p_CField;
			}
			set {
				this.p_CField = value;
			}
		}
	}
	
	[GeneratedCode("xsd", "4.6.1590.0")]
	[Serializable()]
	[DesignerCategory("code")]
	[XmlType(AnonymousType=true, Namespace="http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/03/22/eD/CITNZI/")]
	[DebuggerStepThrough()]
	public partial class Zalacznik_CIT_NZIPozycjeSzczegoloweP_C {
		
		private string p_C10Field;
		
		private decimal p_C11Field;
		
		private sbyte p_C12Field;
		
		private string p_C13Field;
		
		private sbyte p_C14Field;
		
		private string typField;
		
		public Zalacznik_CIT_NZIPozycjeSzczegoloweP_C() {
			this.typField = "G";
		}
		
		[XmlElement(DataType="token")]
		public string P_C10 {
			get {
				return this.p_C10Field;
			}
			set {
				this.p_C10Field = value;
			}
		}
		
		public decimal P_C11 {
			get {
				return this.p_C11Field;
			}
			set {
				this.p_C11Field = value;
			}
		}
		
		public sbyte P_C12 {
			get {
				return this.p_C12Field;
			}
			set {
				this.p_C12Field = value;
			}
		}
		
		[XmlElement(DataType="token")]
		public string P_C13 {
			get {
				return this.p_C13Field;
			}
			set {
				this.p_C13Field = value;
			}
		}
		
		public sbyte P_C14 {
			get {
				return this.p_C14Field;
			}
			set {
				this.p_C14Field = value;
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
