/*
 * Keeps calculation analysis entries grouped by a string type, numbers each new entry in its
 * group, and can add a summary entry that totals chosen entries and lists their numbers. Entries
 * are loaded from and saved to the entity as JSON using DataContractJsonSerializer. ShowAnalysis
 * opens one group either on the crumb bar or in a dialog. AnalysisItems must be assigned, for
 * example from ReadAnalysis, before BeginAnalysis, AddToAnalysis or GetFromAnalysis run, because
 * those methods dereference it without a null check.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using Zalledor.UI;
using Newtonsoft.Json.Linq;
using Allaren.DB;
using Allaren.Helpers.PaymentHelpers;
using Allaren.ViewModels.App;
using Allaren.ViewModels.Common;
using Allaren.ViewModels.Common.Controllers;
using Allaren.ViewModels.Payments;
using Allaren.ViewModels.Payments.AnalysisViewModels;

namespace Allaren.Helpers.Common
{
    public abstract class CalculatorBase<TEntity> : ICalculator where TEntity : BaseEntity
    {
        protected CrumbBarViewModel _crumbBarView;

        public TEntity Entity { get; }

        protected CalculatorBase(TEntity entity, CrumbBarViewModel crumBarView = null)
        {
            Entity = entity;
            _crumbBarView = crumBarView;
        }
        
        public Dictionary<string, List<AnalysisModel>> AnalysisItems { get; set; }

        public void BeginAnalysis(string type)
        {
            List<AnalysisModel> list;
            // An existing group is emptied in place, so numbering restarts at 1. An unknown type
            // is left alone, and AddToAnalysis creates its list on first use.
            if (AnalysisItems.TryGetValue(type, out list))
                list.Clear();
        }

        public AnalysisModel AddToAnalysis(string type, AnalysisModel item)
        {
            List<AnalysisModel> list;
            if (AnalysisItems.TryGetValue(type, out list))
            {
                // The next number follows the last entry, not the count. For example, if the last
                // Lp is 3, the new item gets 4. An empty list gives 1.
                var lp = list.LastOrDefault()?.Lp;
                if (lp != null) item.Lp = (int)lp + 1;
                else item.Lp = 1;
                list.Add(item);
            }
            else
            {
                item.Lp = 1;
                AnalysisItems.Add(type, new List<AnalysisModel> { item });
            }
            return item;
        }

        public AnalysisModel GetFromAnalysis(string type, AnalysisModel item)
        {
            List<AnalysisModel> list;
            if (AnalysisItems.TryGetValue(type, out list))
            {
                // Only Name is compared. The first match wins, and null is returned when the type
                // or the name is absent.
                var result = list.Where(i => i.Name == item.Name).FirstOrDefault();
                if (result != null)
                    return result;
            }
            return null;
        }

        /// <summary>
        /// Dodaje do analizy pozycję z zsumowaną wartością
        /// </summary>
        internal AnalysisModel AddSumItemToAnalysis(string analysisType, string analysisName, List<AnalysisModel> listOfValues)
        {
            var desc = string.Empty;
            var isFirst = true;
            foreach (var item in listOfValues)
            {
                // Builds a reference to the summed entries, for example Lp values 2 and 5 give
                // "(2) + (5)". An empty list gives an empty description and zero totals.
                desc += $"{(isFirst ? "" : " + ")}({item.Lp})";
                isFirst = false;
            }
            var sumValue = listOfValues.Sum(i => i.Value);
            var sumValueCalc = listOfValues.Sum(i => i.ValueCalc);
            var sumValueNominal = listOfValues.Sum(i => i.ValueNominal);
            // The summary is appended to the same type, so it takes the next Lp after the entries
            // it totals.
            return AddToAnalysis(analysisType, new AnalysisModel { Name = analysisName, Desc = desc, Value = sumValue, ValueCalc = sumValueCalc, ValueNominal = sumValueNominal });
        }

        /// <summary>
        /// Dodaje do analizy pozycję z zsumowaną wartością
        /// </summary>
        public AnalysisModel AddSumItemToAnalysis(DictModel<string> analysisDictModel, List<AnalysisModel> listOfValues)
        {
            // The dictionary item's Value is used as the group key and its Display as the entry
            // name.
            var analysisType = analysisDictModel.Value;
            var analysisName = analysisDictModel.Display;
            return AddSumItemToAnalysis(analysisType, analysisName, listOfValues);
        }

        public List<AnalysisModel> GetAnalysis(string type)
        {
            List<AnalysisModel> list;
            // Unlike the other lookups, this one tolerates a null dictionary or a null type and
            // returns null for them.
            if (AnalysisItems != null && type != null && AnalysisItems.TryGetValue(type, out list))
                return list;
            return null;
        }

        public BaseViewModel GetAllAnalysisView()
        {
            return new AnalysisViewModel<TEntity>(AnalysisItems, this);
        }

        protected Dictionary<string, List<AnalysisModel>> ReadAnalysis()
        {
            var data = Entity.GetAnalisys();
            return ReadAnalysis(data);
        }

        protected Dictionary<string, List<AnalysisModel>> ReadAnalysis(string data)
        {
            var result = new Dictionary<string, List<AnalysisModel>>();
            // This dictionary is only used to get the target type for deserialization. Null or
            // empty data yields an empty dictionary.
            var serializer = new Dictionary<string, List<AnalysisModel>>();
            if (!string.IsNullOrEmpty(data))
            {
                using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(data)))
                {
                    var obj = Activator.CreateInstance(serializer.GetType());
                    var ser = new DataContractJsonSerializer(obj.GetType());
                    obj = ser.ReadObject(ms);
                    ms.Close();
                    // If the JSON does not produce this dictionary type, the "as" cast makes the
                    // result null.
                    result = obj as Dictionary<string, List<AnalysisModel>>;
                }
            }
            return result;
        }

        [DisplayName("Pokaż analizę kalkulacji")]
        public void ShowAnalysis(string type, bool isManulComponent = false)
        {
            var list = GetAnalysis(type);
            // The view title comes from the last entry, which is usually the summary added last.
            string name = list?.LastOrDefault()?.Name;
            if (list != null)
            {
                BaseViewModel view = null;
                bool componentIsZero = false;
                // Flags a group that has a nominal total but a zero calculated total. Such a group
                // uses the plain item view unless isManulComponent forces the component view.
                if (list.Sum(i => i.Value) > 0 && list.Sum(i => i.ValueCalc) == 0)
                    componentIsZero = true;
                if ((PayrollDictHelper.Instance.PC_ComponentCode.DictList.Where(i => type.StartsWith(i.Value)).Any() && !componentIsZero) || isManulComponent)
                    view = new AnalysisListView<AnalysisItemComponentView<TEntity>, TEntity>(list, this) { Type = type, Name = name };
                else
                    view = new AnalysisListView<AnalysisItemView<TEntity>, TEntity>(list, this) { Type = type, Name = name };

                // With a crumb bar, the view is pushed as a new crumb. Without one, it opens as a
                // dialog.
                if (_crumbBarView != null)
                    _crumbBarView.AddCrumbView(view);
                else
                    AllarenUIManager.ShowViewDialog(view);
            }
        }

        internal void SaveAnalysis()
        {
            string data;
            var serializer = new DataContractJsonSerializer(typeof(Dictionary<string, List<AnalysisModel>>));
            using (MemoryStream ms = new MemoryStream())
            using (StreamReader reader = new StreamReader(ms))
            {
                serializer.WriteObject(ms, AnalysisItems);
                // Rewinds the stream so the reader returns the JSON just written instead of
                // nothing.
                ms.Position = 0;
                ms.Flush();
                data = reader.ReadToEnd();
            }

            // The stored text is the format that ReadAnalysis() reads back through
            // Entity.GetAnalisys.
            Entity.SaveAnalisys(data);
        }

        public virtual bool Save()
        {
            // The base save only persists the analysis and always reports success.
            SaveAnalysis();
            return true;
        }
    }
}
