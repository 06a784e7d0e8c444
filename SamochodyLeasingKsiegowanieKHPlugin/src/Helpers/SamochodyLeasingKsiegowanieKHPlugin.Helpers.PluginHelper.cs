/*
 * Copies leasing data from three legacy user-defined goods fields into built-in goods record
 * fields, and opens the settings window. The migration resolves the field names stored in settings
 * to field declarations. It queries goods rows whose flag field is true and writes three record
 * fields on each goods object, returning how many were written. It returns 0 early when any name
 * is blank or unresolved, or when the query finds nothing.
 */
using Zalledor;
using Zalledor.Collections;
using Zalledor.Data.DB;
using Zalledor.Data.DT;
using Zalledor.Data.DT.MultiValues.Declarations;
using Zalledor.Internal.Enums;
using Zalledor.UI;
using SamochodyLeasingKsiegowanieKHPlugin.VM;
using System;
using System.Linq;
using FenraNix.Sql;

namespace SamochodyLeasingKsiegowanieKHPlugin.Helpers
{
    public static class PluginHelper
    {
        public static int MigrateUserFieldsData()
        {
            var settings = PluginSettings.PluginSetting;

            var mvLeasingOnVarName = settings.ExtraFieldBoolCode;
            var mvLeasingPrvUseVarName = settings.ExtraFieldisVatCode;
            var mvLeasingValueVarName = settings.ExtraFieldValueCode;

            // All three names are needed; one missing stops the whole migration rather than
            // migrating part of the data.
            if (mvLeasingOnVarName.IsNullOrEmpty() || mvLeasingPrvUseVarName.IsNullOrEmpty() || mvLeasingValueVarName.IsNullOrEmpty())
                return 0;

            // Declarations without a variable name are dropped so the Equals lookups below cannot
            // run on null.
            var mvfields = MVDeclarationsManager.Instance.GetDeclarationsForDataType(eDataType.TW, null).Where(mv => mv.VariableName != null);

            var mvLeasingOnMV = mvfields.FirstOrDefault(mv => mv.VariableName.Equals(mvLeasingOnVarName));
            var mvLeasingPrvUseMV = mvfields.FirstOrDefault(mv => mv.VariableName.Equals(mvLeasingPrvUseVarName));
            var mvLeasingValueMV = mvfields.FirstOrDefault(mv => mv.VariableName.Equals(mvLeasingValueVarName));

            if (mvLeasingOnMV == null || mvLeasingPrvUseMV == null || mvLeasingValueMV == null)
                return 0;

            var q = new SqlQuerySelect();
            var twmv = q.From.Add("mvv.tg_towary_mv", "twmv");

            // Only rows with the flag set are read; the check inside the loop repeats this
            // condition.
            q.Where.AddEquals(twmv.Column(mvLeasingOnMV.DatabaseFieldName), SqlExpression.True);

            q.Select.Add(twmv.Column("ttw_idtowaru"), "id");
            q.Select.Add(twmv.Column(mvLeasingOnMV.DatabaseFieldName), "mvLeasingOn");
            q.Select.Add(twmv.Column(mvLeasingPrvUseMV.DatabaseFieldName), "mvLeasingPrvUse");
            q.Select.Add(twmv.Column(mvLeasingValueMV.DatabaseFieldName), "mvLeasingValue");

            var query = q.WithInfo("21e3a925a1e849abab80dc0e22017e73", Zalledor.Data.DB.AllarenDbQueryAuthors.FenraNix);

            var res = DbManager.Execute(query);

            if (res.IsNullOrEmpty())
                return 0;

            var count = 0;
            // The per-goods commits run while a transaction on a new link is open, and that
            // transaction is committed only after every row is handled.
            using (var link = DbManager.CreateLink())
            using (var t = link.Begin())
            {
                foreach (var row in res)
                {
                    var mvLeasingOn = row.GetValue<bool>("mvLeasingOn");
                    var mvLeasingPrvUse = row.GetValue<bool>("mvLeasingPrvUse");
                    var mvLeasingValue = row.GetValue<decimal>("mvLeasingValue");

                    // The goods object is loaded by the id column aliased in the select above.
                    var towar = DTManager.Default.GetDTByType<DTTowary>(row.GetValue<int>("id"));

                    if (mvLeasingOn)
                    {
                        towar.Record.SetField("_ttw_leassamos", mvLeasingOn);
                        towar.Record.SetField("_ttw_leassamos_prv", mvLeasingPrvUse);
                        towar.Record.SetField("ttw_wartosc_leasingu", mvLeasingValue);

                        towar.Commit();
                        // Only rows that were actually written are counted, and that count is what
                        // the caller reports.
                        count++;
                    }
                }
                t.Commit();
            }

            return count;
        }

        public static void ShowSettings()
        {
            var settings = PluginSettings.PluginSetting;

            // The window is bound to the shared settings instance itself, so edits act on the same
            // object everyone reads.
            var w = AllarenUIManager.CreateDynamicWindow(settings);
            w.ShowDialog();
        }
    }
}
