/*
 * Builds small fixed dictionaries of codes with display text. A BaseDictHelper subclass creates
 * its DictModel fields in its constructor and passes itself in, so each model adds itself to that
 * helper's DictList in creation order. DictHelper looks a value up in such a list, and
 * CalculatorDictHelper joins its calculation codes with the payroll component codes.
 */
using System.Collections.Generic;
using System.Linq;

namespace Allaren.Helpers.Common
{
    /// <summary>A value of a dictionary and its display text.</summary>
    public class DictModel<T>
    {
        public T Value { get; }
        public string Display { get; }

        public DictModel(T value, string display, BaseDictHelper<T> helper)
        {
            Value = value;
            Display = display;
            // With a null helper the model joins no list.
            helper?.DictList.Add(this);
        }
    }

    /// <summary>A dictionary: its values are the DictModel fields of the subclass.</summary>
    public abstract class BaseDictHelper<T>
    {
        public List<DictModel<T>> DictList { get; } = new List<DictModel<T>>();
    }

    public static class DictHelper<T>
    {
        /// <summary>
        /// Compares with object.Equals, so string codes match exactly: "ZUS" finds Zus, "zus" finds
        /// nothing; null list or no match gives null.
        /// </summary>
        public static DictModel<T> GetDictModel(IEnumerable<DictModel<T>> list, T value) => list?.FirstOrDefault(i => Equals(i.Value, value));
    }

    public interface ICalculator
    {
        void ShowAnalysis(string type, bool isManulComponent = false);
    }

    /// <summary>The analyses a calculation keeps: its own and one per payroll component code.</summary>
    public class CalculatorDictHelper : BaseDictHelper<string>
    {
        private static readonly CalculatorDictHelper s_instance = new CalculatorDictHelper();
        /// <summary>
        /// Builds a new list on each read: BRUTTO, ZUS, TAX, NETTO first, then the component codes.
        /// </summary>
        public static List<DictModel<string>> Types => s_instance.DictList.Concat(PaymentHelpers.PayrollDictHelper.Instance.PC_ComponentCode.DictList).ToList();

        public DictModel<string> Brutto;
        public DictModel<string> Zus;
        public DictModel<string> Tax;
        public DictModel<string> Netto;

        public CalculatorDictHelper()
        {
            Brutto = new DictModel<string>("BRUTTO", "Wynagrodzenie brutto", this);
            Zus = new DictModel<string>("ZUS", "Składki ZUS pracownika", this);
            Tax = new DictModel<string>("TAX", "Zaliczka na podatek", this);
            Netto = new DictModel<string>("NETTO", "Do wypłaty", this);
        }
    }
}
