/*
 * Each of the two print methods shows a warning message through AllarenUIManager, with the
 * employee or employee list it gets as the message's first argument, and prints nothing.
 */
using System.Collections.Generic;
using FenraNix.UI.Components;
using Zalledor.UI;
using Allaren.DB.Entities;
using Allaren.ViewModels.Personel.EmployeeViewModels;

namespace Allaren.Helpers.Print
{
    // The module's printouts need its print templates, which this build does not include; each
    // says so.

    public static class PaymentPrintHelper
    {
        public static void PrintInformacjaOZarobkachEmerytaRencicsty(EmployeeModel employee) =>
            AllarenUIManager.ShowMessage(employee, DataStateType.Warning, "Wydruk informacji o zarobkach emeryta/rencisty nie wchodzi w skład tej wersji modułu.");
    }

    public static class WorkTimePrintHelper
    {
        /// <summary>
        /// The list is handed on as given.
        /// </summary>
        public static void PrintCzasPracyWRoku(List<EmployeeItemView> employees) =>
            AllarenUIManager.ShowMessage(employees, DataStateType.Warning, "Wydruk ewidencji rocznej czasu pracy nie wchodzi w skład tej wersji modułu.");
    }
}
