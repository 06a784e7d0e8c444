/*
 * Defines the module's entity classes, each a BaseEntity with a nullable Id and nullable
 * foreign-key ids. The *Entity getters are recomputed from the current id on every read, so they
 * follow changes to it without being stored. Payment alone overrides the analysis methods:
 * GetAnalisys returns its Analysis text, and SaveAnalisys writes it back through the repository at
 * once. Agreement derives its state and its display symbol from its dates.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using Allaren.Helpers;
using Allaren.Helpers.PersonelHelpers;
using Allaren.HrDB;

namespace Allaren.DB.Entities
{
    // The module's entities; tables in Sql/allaren_hr.sql. The *Entity properties are the rows
    // their ids point to (from CacheHelper), not columns.

    public class Department : BaseEntity
    {
        public string Code { get; set; }
        public string Name { get; set; }
    }

    /// <summary>A division (dział) employees are grouped by.</summary>
    public class Dzial : BaseEntity
    {
        public string GrCode { get; set; }
        public string GrName { get; set; }
    }

    public class EmployeeModel : BaseEntity
    {
        public string Nazwisko { get; set; }
        public string Imie { get; set; }
        public string Pesel { get; set; }
        /// <summary>
        /// Defaults to true, so a newly created employee counts as active until set otherwise.
        /// </summary>
        public bool CzyAktywny { get; set; } = true;
        public bool B2b { get; set; }
        public int? DepartmentId { get; set; }
        public int? DzialId { get; set; }

        /// <summary>Lists load the related rows with the employees.</summary>
        [NotMapped] public bool CanRichData { get; set; }
        /// <summary>Lists show B2B contractors only.</summary>
        [NotMapped] public bool GetB2BOnly { get; set; }

        public Department DepartmentEntity => CacheHelper<Department>.Get(DepartmentId);
        public Dzial DzialEntity => CacheHelper<Dzial>.Get(DzialId);
        /// <summary>
        /// Unlike the cached lookups, this is a plain unmapped slot. It stays null until some code
        /// assigns it, and nothing updates it when ids change.
        /// </summary>
        [NotMapped] public Agreement AgreementEntity { get; set; }
    }

    /// <summary>
    /// A change of a row of the database: the row's table and id, the row as JSON after the
    /// change, when and by whom (a Zalledor user, tb_pracownicy).
    /// </summary>
    public class Dblog : BaseEntity
    {
        public int? RecordId { get; set; }
        public string LogTableName { get; set; }
        public string Data { get; set; }
        public DateTime Date { get; set; }
        public int UserId { get; set; }

        /// <summary>What a report makes of the change (e.g. the department it names).</summary>
        [NotMapped] public string Model { get; set; }
        /// <summary>
        /// Always has a value, since Date is not nullable; it only exposes Date under a nullable
        /// type.
        /// </summary>
        public DateTime? StartDateBase => Date;
    }

    public class Agreement : BaseEntity
    {
        public int? EmployeeId { get; set; }
        public string Symbol { get; set; }
        public string Type { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }

        public EmployeeModel EmployeeModelEntity => CacheHelper<EmployeeModel>.Get(EmployeeId);

        /// <summary>
        /// The start date is checked first. A start after today's midnight gives Other, even a
        /// start later today, because DateTime.Today has no time part. Otherwise an open end, or an
        /// end on or after today, gives Active, and anything else gives Inactive. A null StartDate
        /// compares false, so it goes on to the end check. With today the 10th: a start on the 11th
        /// gives Other, a start on the 1st with an end on the 10th gives Active, and an end on the
        /// 9th gives Inactive.
        /// </summary>
        public AgreementStateEnum GetActiveEnum()
        {
            if (StartDate > DateTime.Today)
                return AgreementStateEnum.Other;
            return EndDate == null || EndDate >= DateTime.Today ? AgreementStateEnum.Active : AgreementStateEnum.Inactive;
        }

        /// <summary>
        /// A null date formats as empty text, so an agreement "U1" with no end date shows as "U1
        /// (start - )".
        /// </summary>
        public string GetSymbol() => $"{Symbol} ({StartDate:yyyy-MM-dd} - {EndDate:yyyy-MM-dd})";
    }

    public class Employment : BaseEntity
    {
        public int? AgreementId { get; set; }
        /// <summary>Working time, e.g. "1/1" or "1/2".</summary>
        public string JobTime { get; set; }
        public DateTime? StartDate { get; set; }
    }

    public class PayrollDef : BaseEntity
    {
        public string Name { get; set; }
    }

    public class Payroll : BaseEntity
    {
        public int? PayrollDefId { get; set; }
        public string Symbol { get; set; }
        public int? Year { get; set; }
        public int? Month { get; set; }
        public DateTime? PaymentDate { get; set; }

        public PayrollDef PayrollDefEntity => CacheHelper<PayrollDef>.Get(PayrollDefId);
    }

    /// <summary>The pay of one agreement on a payroll, with the analysis of its calculation.</summary>
    public class Payment : BaseEntity
    {
        public int? PayrollId { get; set; }
        public int? AgreementId { get; set; }
        /// <summary>
        /// The analysis JSON as text, returned by GetAnalisys and set by SaveAnalisys.
        /// </summary>
        public string Analysis { get; set; }

        public Payroll PayrollEntity => CacheHelper<Payroll>.Get(PayrollId);
        public Agreement AgreementEntity => CacheHelper<Agreement>.Get(AgreementId);

        public override string GetAnalisys() => Analysis;
        public override void SaveAnalisys(string data)
        {
            Analysis = data;
            // Upserts the whole payment right after setting Analysis, so any other unsaved change
            // on this object is written too. For other entities, the base SaveAnalisys does
            // nothing.
            DbUnit<Payment>.Repository.UpsertOne(this);
        }
    }

    public class PayrollComponent : BaseEntity
    {
        public string Code { get; set; }
        public string Name { get; set; }
    }

    public class PaymentComponent : BaseEntity
    {
        public int? PaymentId { get; set; }
        public int? PayrollComponentId { get; set; }
        public decimal ValueCalc { get; set; }

        public Payment PaymentEntity => CacheHelper<Payment>.Get(PaymentId);
        public PayrollComponent PayrollComponentEntity => CacheHelper<PayrollComponent>.Get(PayrollComponentId);

        /// <summary>The kind of the component, from its code.</summary>
        public string ComponentDescrption() => Allaren.Helpers.PaymentHelpers.PayrollDictHelper.Instance.PC_ComponentCode.DictList
            .FirstOrDefault(i => i.Value == PayrollComponentEntity?.Code)?.Display;
    }

    public class DisabilityCode : BaseEntity
    {
        public string Code { get; set; }
        public string ShortName { get; set; }
        public string Description { get; set; }
    }

    public class EmployeeDisability : BaseEntity
    {
        public int? EmployeeId { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public int? DisabilityCodeId { get; set; }
        /// <summary>
        /// Nullable, so an unknown value stays distinct from false.
        /// </summary>
        public bool? SpecialDisease { get; set; }
        public int? DisabilitySpecialCodeId { get; set; }
        public decimal? HoursPerDay { get; set; }
        public decimal? DisabilityLeaveDays { get; set; }

        public EmployeeModel EmployeeModelEntity => CacheHelper<EmployeeModel>.Get(EmployeeId);
        public DisabilityCode DisabilityCodeEntity => CacheHelper<DisabilityCode>.Get(DisabilityCodeId);
        /// <summary>
        /// Both code ids point into the same DisabilityCode rows, and each getter looks up its own
        /// id.
        /// </summary>
        public DisabilityCode DisabilitySpecialCodeEntity => CacheHelper<DisabilityCode>.Get(DisabilitySpecialCodeId);
    }
}

namespace Allaren.DB.Entities
{
    /// <summary>A PFRON declaration.</summary>
    public class PfronDoc : BaseEntity
    {
    }
}
