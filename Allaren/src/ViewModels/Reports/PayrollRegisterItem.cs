/*
 * Row view of one payment component in the payroll register. Each column walks from the component
 * through PaymentEntity to the payroll and its definition, or to the agreement and employee. The
 * chains differ in null handling: only the Group and Department columns tolerate a missing
 * agreement, employee or department.
 */
using Zalledor.UI;
using System;
using System.ComponentModel;
using FenraNix.UI.Annotations;
using Allaren.DB.Entities;
using Allaren.Helpers.Extensions;
using Allaren.ViewModels.Common;

namespace Allaren.ViewModels.Reports
{
    public class PayrollRegisterItem : ItemViewModel<PaymentComponent>
    {
        [UIListColumn(46)]
        [DisplayName("Typ")]
        public string PayrollType
        {
            // Walks payment, then payroll, then payroll definition to get the type name. None of
            // these links is null-checked.
            get => Entity.PaymentEntity.PayrollEntity.PayrollDefEntity.Name;
        }

        [UIListColumn(50)]
        [DisplayName("Lista płac")]
        public string PayrollSymbol
        {
            get => Entity.PaymentEntity.PayrollEntity.Symbol;
        }

        [UIListColumn(54)]
        [DisplayName("Rok")]
        public int Year
        {
            get => (int)(Entity.PaymentEntity.PayrollEntity?.Year);
        }

        [UIListColumn(58)]
        [DisplayName("Miesiąc")]
        public int Month
        {
            get => (int)(Entity.PaymentEntity.PayrollEntity?.Month);
        }

        [UIListColumn(62)]
        [UIDateTime(UIDateTimeType.Date)]
        [DisplayName("Data wypłaty")]
        public DateTime? PaymentDate
        {
            get => Entity.PaymentEntity.PayrollEntity?.PaymentDate;
        }

        [UIListColumn(67, Hidden = true)]
        [DisplayName("Dział")]
        public string Group
        {
            // The interpolation turns any missing link into empty text. An employee without a
            // DzialEntity therefore shows " - " instead of failing.
            get => $"{Entity.PaymentEntity.AgreementEntity?.EmployeeModelEntity?.DzialEntity?.GrCode} - {Entity.PaymentEntity.AgreementEntity?.EmployeeModelEntity?.DzialEntity?.GrName}";
        }

        [UIListColumn(71)]
        [DisplayName("Jednostka org.")]
        public string Department
        {
            // Same pattern as Group, using the employee's DepartmentEntity code and name.
            get => $"{Entity.PaymentEntity.AgreementEntity?.EmployeeModelEntity?.DepartmentEntity?.Code} - {Entity.PaymentEntity.AgreementEntity?.EmployeeModelEntity?.DepartmentEntity?.Name}";
        }

        [UIListColumn(75)]
        [DisplayName("Umowa")]
        public string AgreementSymbol
        {
            // This column and the two name columns below read the agreement and employee without
            // null checks, so they expect both to be loaded.
            get => Entity.PaymentEntity.AgreementEntity.Symbol;
        }

        [UIListColumn(79)]
        [DisplayName("Nazwisko")]
        public string LastName
        {
            get => Entity.PaymentEntity.AgreementEntity.EmployeeModelEntity.Nazwisko;
        }

        [UIListColumn(83)]
        [DisplayName("Imię")]
        public string FirstName
        {
            get => Entity.PaymentEntity.AgreementEntity.EmployeeModelEntity.Imie;
        }

        [UIListColumn(87)]
        [DisplayName("Nazwa składnika")]
        public string Component
        {
            get => Entity.PayrollComponentEntity.Name;
        }

        [UIListColumn(91)]
        [DisplayName("Rodzaj składnika")]
        public string ComponentDesc
        {
            // The text comes from the ComponentDescrption extension applied to the payment
            // component.
            get => Entity.ComponentDescrption();
        }

        [UIListColumn(95)]
        [DisplayName("Wartość")]
        public decimal ValueCalc
        {
            get => Entity.ValueCalc;
        }
    }
}
