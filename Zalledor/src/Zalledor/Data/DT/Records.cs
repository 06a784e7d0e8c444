/*
 * Each record class pairs a DT subclass with the DTRecord subclass given as its generic argument.
 * DTManager.Load creates that record type from the DT class's base type and fills it with the
 * loaded row's columns, matched by name without regard to case. Getters read a column through Get,
 * which throws ArgumentException when the row has no such column and gives the type's default when
 * the value is null. Setters go through SetField, which marks the column for the next Commit and
 * runs the AfterSetField DT functions when the record has an owner.
 */
using System;
using Zalledor.Data.DB.Custom;
using Zalledor.Data.DB.Tables;

namespace Zalledor.Data.DT
{
    // The record classes and the columns their fields read (tables: Data/DB/Sql/create_db.sql).

    public class DTFirma : DT<DTFirmaRecord>, IFirma
    {
    }
    /// <summary>
    /// DTManager finds this type as the generic argument of DTFirma's base class, so the DT class
    /// must derive directly from DT&lt;DTFirmaRecord&gt;.
    /// </summary>
    public class DTFirmaRecord : DTRecord
    {
        /// <summary>
        /// Setting a field marks it as changed even when the value is the same, so Commit writes it
        /// again.
        /// </summary>
        public string Nazwa { get => Get<string>("fm_nazwa"); set => Set("fm_nazwa", value); }
        public string NazwaSkrocona { get => Get<string>("fm_nazwaskr"); set => Set("fm_nazwaskr", value); }
        public string Miejscowosc { get => Get<string>("fm_miejscowosc"); set => Set("fm_miejscowosc", value); }
        public string Adres { get => Get<string>("fm_adres"); set => Set("fm_adres", value); }
    }

    public class DTPracownik : DT<DTPracownikRecord>, IPracownik
    {
    }
    public class DTPracownikRecord : DTRecord
    {
        /// <summary>
        /// This field has no setter, so this class never changes or commits it.
        /// </summary>
        public string Login => Get<string>("p_login");
        public string Imie { get => Get<string>("p_imie"); set => Set("p_imie", value); }
        public string Nazwisko { get => Get<string>("p_nazwisko"); set => Set("p_nazwisko", value); }
        /// <summary>
        /// A null part counts as empty and the result is trimmed: Imie "A" with Nazwisko null gives
        /// "A ", trimmed to "A"; both null give "".
        /// </summary>
        public string ImieNazwisko => ((Imie ?? "") + " " + (Nazwisko ?? "")).Trim();
    }

    public class DTPowiat : DT<DTPowiatRecord>, IPowiat
    {
    }
    public class DTPowiatRecord : DTRecord
    {
        public string Nazwa { get => Get<string>("pw_nazwa"); set => Set("pw_nazwa", value); }
    }

    public class DTKlient : DT<DTKlientRecord>, IKlient
    {
    }
    public class DTKlientRecord : DTRecord
    {
        /// <summary>
        /// A null coordinate reads as 0, so 0 and null cannot be told apart through this property.
        /// </summary>
        public double Geox { get => Get<double>("k_geox"); set => Set("k_geox", value); }
        public double Geoy { get => Get<double>("k_geoy"); set => Set("k_geoy", value); }
        /// <summary>
        /// The district of the address (null when none is set).
        /// </summary>
        public DTPowiatRecord AdresPowiat => DTManager.Default.GetDTByType<DTPowiat>(Get<int>("k_powiat"))?.Record;
        public string AdresMiejscowosc { get => Get<string>("k_miejscowosc"); set => Set("k_miejscowosc", value); }
        public string AdresUlica { get => Get<string>("k_ulica"); set => Set("k_ulica", value); }
        public string AdresNrDomu { get => Get<string>("k_nrdomu"); set => Set("k_nrdomu", value); }
        public string AdresNrLokalu { get => Get<string>("k_nrlokalu"); set => Set("k_nrlokalu", value); }
        /// <summary>
        /// This holds the district's key, not its record, and a null key reads as 0.
        /// </summary>
        public int AdresKorespondencjiPowiat { get => Get<int>("k_kpowiat"); set => Set("k_kpowiat", value); }
        public string AdresKorespondencjiMiejscowosc { get => Get<string>("k_kmiejscowosc"); set => Set("k_kmiejscowosc", value); }
        public string AdresKorespondencjiUlica { get => Get<string>("k_kulica"); set => Set("k_kulica", value); }
        public string AdresKorespondencjiNrDomu { get => Get<string>("k_knrdomu"); set => Set("k_knrdomu", value); }
        public string AdresKorespondencjiNrLokalu { get => Get<string>("k_knrlokalu"); set => Set("k_knrlokalu", value); }
    }

    /// <summary>
    /// This class implements no table interface, so DTManager.GetDT&lt;T&gt; cannot reach it;
    /// GetDTByType and GetDTListByType can.
    /// </summary>
    public class DTTowary : DT<DTTowaryRecord>
    {
    }
    public class DTTowaryRecord : DTRecord
    {
        public string Nazwa { get => Get<string>("ttw_nazwa"); set => Set("ttw_nazwa", value); }
        /// <summary>
        /// The column name is matched without regard to case and must exist in the loaded row, or
        /// both get and set throw.
        /// </summary>
        public bool CzyLeasingSamOs { get => Get<bool>("_ttw_leassamos"); set => Set("_ttw_leassamos", value); }
        public bool CzyLeasingSamOsPrywatneUzytkowanie { get => Get<bool>("_ttw_leassamos_prv"); set => Set("_ttw_leassamos_prv", value); }
        public decimal WartoscLeasingu { get => Get<decimal>("ttw_wartosc_leasingu"); set => Set("ttw_wartosc_leasingu", value); }
        public string KontoKH1 { get => Get<string>("ttw_kontokh1"); set => Set("ttw_kontokh1", value); }
        public string KontoKH2 { get => Get<string>("ttw_kontokh2"); set => Set("ttw_kontokh2", value); }

        /// <summary>
        /// Enum.ToObject converts the stored number to the enum, and a null column gives the enum's
        /// zero value.
        /// </summary>
        public KHLeasingCarType GetLeasingSamOsTyp() => Get<KHLeasingCarType>("ttw_leassamos_typ");
    }

    public class DTTranselem : DT<DTTranselemRecord>
    {
    }
    public class DTTranselemRecord : DTRecord
    {
        /// <summary>
        /// Only the key of the document is read here; the document itself is not loaded.
        /// </summary>
        public int DokumentID => Get<int>("te_idtrans");
        public int TowarID => Get<int>("te_idtowaru");
        public string Nazwa => Get<string>("te_nazwa");
    }

    public class DTZdarzenie : DT<DTZdarzenieRecord>
    {
    }
    public class DTZdarzenieRecord : DTRecord
    {
        public string Temat { get => Get<string>("zd_temat"); set => Set("zd_temat", value); }
        /// <summary>
        /// With int? as the type, Get converts to int and returns null for a null column instead of
        /// 0.
        /// </summary>
        public int? IDProcedury { get => Get<int?>("zd_idprocedury"); set => Set("zd_idprocedury", value); }
        public int? IDEtapu { get => Get<int?>("zd_idetapu"); set => Set("zd_idetapu", value); }
        public int? IDPracownika { get => Get<int?>("zd_idpracownika"); set => Set("zd_idpracownika", value); }
        /// <summary>
        /// Convert.ChangeType converts the stored value to DateTime using the invariant culture.
        /// </summary>
        public DateTime? DataOd { get => Get<DateTime?>("zd_dataod"); set => Set("zd_dataod", value); }
        public DateTime? DataDo { get => Get<DateTime?>("zd_datado"); set => Set("zd_datado", value); }
    }

    public class DTPlanZlecenia : DT<DTPlanZleceniaRecord>
    {
    }
    public class DTPlanZleceniaRecord : DTRecord
    {
        public string Nazwa { get => Get<string>("pz_nazwa"); set => Set("pz_nazwa", value); }
    }
}
