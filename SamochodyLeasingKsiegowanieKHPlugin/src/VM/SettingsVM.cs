/*
 * Settings model edited in a dynamic window whose changes SettingController applies. It holds the
 * per-type cost limits used by the posting macro, and three obsolete field-name settings read only
 * by the migration helper. The dropdowns for those names draw options from lookup lists that are
 * loaded lazily from the database and left out of serialization. The limits default to 150000 for
 * combustion cars and 225000 for electric ones.
 */
using Zalledor.Data.DB;
using Zalledor.Data.DT;
using Zalledor.Logic.DTO;
using Zalledor.UI.Attributes;
using Zalledor.UI.WPF.Controls;
using SamochodyLeasingKsiegowanieKHPlugin.Controllers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using FenraNix.UI.Annotations;

namespace SamochodyLeasingKsiegowanieKHPlugin.VM
{
    [UIController(typeof(SettingController))]
    [UIWindowLayout(MinWidth = 400, MinHeight = 300)]
    public class SettingsVM
    {
        [DisplayName("Wartość dowolna na kartotece kosztowej (TAK / NIE)")]
        [UIDictionary("BoolExtraFields", ValueMember = "Kod", DisplayMember = "Kod", AllowNull = true)]
        [UILayout(23, Row = 0)]
        [Obsolete("Ustawienie przeniesione na flagę bit 22 (przedmiot leasingu)")]
        public string ExtraFieldBoolCode { get; set; }
        public bool ExtraFieldBoolCodeCanRead => false;

        [DisplayName("Wartość dowolna na kartotece kosztowej -samochód do użyt. pryw. (TAK / NIE)")]
        [UIDictionary("BoolExtraFields", ValueMember = "Kod", DisplayMember = "Kod", AllowNull = true)]
        [UILayout(30, Row = 1)]
        [Obsolete("Ustawienie przeniesione na flagę bit 23 (samochód do użyt. pryw.)")]
        public string ExtraFieldisVatCode { get; set; }
        public bool ExtraFieldisVatCodeCanRead => false;

        [DisplayName("Wartość dowolna na kartotece - Wartość leasingu (liczba)")]
        [UIDictionary("DecimalExtraFields", ValueMember = "Kod", DisplayMember = "Kod", AllowNull = true)]
        [UILayout(37, Row = 2)]
        [Obsolete("Wartość pobierana z ceny zakupu")]
        public string ExtraFieldValueCode { get; set; }
        public bool ExtraFieldValueCodeCanRead => false;

        /// <summary>
        /// Used for combustion car types; the macro clamps it to each car's leasing value.
        /// </summary>
        [DisplayName("Limit kosztów - spalinowe")]
        [AllarenUINumeric(Zalledor.UI.Attributes.AllarenUINumericRange.Count, DecimalPlaces = 2, Unit = "PLN")]
        [UILayout(52, Row = 3)]
        [UIDescription(Description = "Limit dotyczy aut spalinowych i hybrydowych.")]
        public decimal Limit { get; set; } = 150000;

        /// <summary>
        /// Used only for the electric car type; any other type not listed gets a limit of 0.
        /// </summary>
        [DisplayName("Limit kosztów - elektryczne")]
        [AllarenUINumeric(Zalledor.UI.Attributes.AllarenUINumericRange.Count, DecimalPlaces = 2, Unit = "PLN")]
        [UILayout(58, Row = 3)]
        [UIDescription(Description = "Limit dotyczy TYLKO aut elektrycznych.")]
        public decimal LimitElectric { get; set; } = 225000;

        public override string ToString()
        {
            return "Ustawienia";
        }

        /// <summary>
        /// Kept out of the stored settings, so the lookup list is rebuilt from the database each
        /// time the model is loaded.
        /// </summary>
        [IgnoreDataMember]
        [Browsable(false)]
        public IList<RekordDTO> BoolExtraFields
        {
            // The query runs on first access and its result is cached in the field, so later field
            // declarations are not seen by this instance.
            get { return _boolExtrafields ?? (_boolExtrafields = DbManager.Execute<RekordDTO>("select mvs_id as ID, mvs_nzmiennej as Kod from mv.ts_multivals where mvs_datatypefor = 10 and mvs_inputtype = 6;").ToList()); }
        }
        private IList<RekordDTO> _boolExtrafields;

        [IgnoreDataMember]
        [Browsable(false)]
        public IList<RekordDTO> DecimalExtraFields
        {
            // Same lazy caching as above; only the input-type code in the filter differs, which
            // yields the numeric fields offered for the value setting.
            get { return _decimalExtrafields ?? (_decimalExtrafields = DbManager.Execute<RekordDTO>("select mvs_id as ID, mvs_nzmiennej as Kod from mv.ts_multivals where mvs_datatypefor = 10 and mvs_inputtype = 1 ;").ToList()); }
        }
        private IList<RekordDTO> _decimalExtrafields;
    }
}
