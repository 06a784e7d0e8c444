/*
 * Creates the one shared employee data source and refreshes its employee list; the refresh
 * dereferences the property, so initialization must run first.
 */
using VPhone.Data.Allaren;
using VPhone.Framework;
using VPhone.Logic;

namespace VPhone {
    partial class Program {
        public static IAllarenData AllarenData { get; private set; }

        private static void InitializeAllarenData() {
            AllarenData = new AllarenData();
        }
        private static void LoadAllarenDataOnBackground() {
            AllarenData.RefreshEmployees(true);
        }
    }
}
