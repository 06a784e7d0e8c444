/*
 * Declares two MEF export attributes that turn an eDataType into a contract type, and two output
 * element classes with fallback values. Each attribute computes its contract in the base
 * constructor call, so an unsupported data type throws ArgumentOutOfRangeException whenever the
 * attribute is constructed. OutWymiarElem and OutZapisElem keep WartoscWAL, IDWaluty and, for
 * entries, KursWaluty in nullable fields. Until a value is set, these report WartoscPLN, 1 and 1.
 * OutZapisElem also creates its two dimension lists on first access.
 */
using Zalledor.Data.DB;
using Zalledor.Data.DB.Tables;
using Zalledor.Internal.Enums;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace Zalledor.Data.Scripts.Interfaces.KHWzorce
{
   /// <summary>
   /// AllowMultiple lets one class carry several of these attributes.
   /// </summary>
   [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
   public class KHWzorcePostProcessorExportAttribute : ExportAttribute
   {
      public KHWzorcePostProcessorExportAttribute(eDataType typDanych ) : base( GetContractType(typDanych) )
      {
      }

      public static Type GetContractType( eDataType dataTypeFor )
      {

         // Only dokument has a post-processor contract; any other value throws.
         switch (dataTypeFor)
         {
            case eDataType.dokument:
               return typeof(IKHWzorcePostProcessor<IDokument>);
         }

         throw new ArgumentOutOfRangeException(nameof(dataTypeFor), dataTypeFor, null);
      }
   }

   [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
   public class KHWzorzecPozycjaProcessorExportAttribute : ExportAttribute
   {
      public KHWzorzecPozycjaProcessorExportAttribute(eDataType typDanych, string tytulWzorca) : base(GetContractType(typDanych))
      {
         // The title is kept on the attribute alongside the contract type and cannot be changed
         // afterwards.
         TytulWzorca = tytulWzorca;
      }

      public string TytulWzorca { get; }

      public static Type GetContractType(eDataType dataTypeFor)
      {

         // Both dokument and FA map to the same processor contract for IDokument.
         switch (dataTypeFor)
         {
            case eDataType.dokument:
            case eDataType.FA:
               return typeof(IKHWzorzecPozycjaProcessor<IDokument>);
         }

         throw new ArgumentOutOfRangeException(nameof(dataTypeFor), dataTypeFor, null);
      }
   }

   public class OutWymiarElem : IOutWymiarElem
   {
      #region Private Fields
      private int? _idwaluty;
      private decimal? _wartoscWAL;
      #endregion Private Fields
      #region Public Getter Properties
      public int IDWymiaru { get; set; }
      public string Referencja { get; set; }
      public decimal WartoscPLN { get; set; }
      public decimal WartoscWAL
      {
         // Until set, WartoscWAL mirrors WartoscPLN: with WartoscPLN 100 it reads 100. After
         // setting 25 it reads 25 whatever WartoscPLN later becomes, and it cannot return to
         // mirroring.
         get { return _wartoscWAL.HasValue ? _wartoscWAL.Value : WartoscPLN; }
         set { _wartoscWAL = value; }
      }
      public int IDWaluty
      {
         // Reads 1 until a value is assigned.
         get { return _idwaluty.HasValue ? _idwaluty.Value : 1; }
         set { _idwaluty = value; }
      }
      #endregion Public Getter Properties
   }



   public class OutZapisElem : IOutZapisElem
   {
      #region Private Fields
      private List<IOutWymiarElem> _wymiaryMa;
      private List<IOutWymiarElem> _wymiaryWn;
      private int? _idWaluty;
      private Fraction? _kursWaluty;
      private decimal? _wartoscWAL;
      #endregion Private Fields

      #region Public Getter Properties
      public IList<IOutWymiarElem> WymiaryWn
      {
         get
         {
            // Created on first read, so callers can add dimensions without a null check.
            if (_wymiaryWn == null)
            {
               _wymiaryWn = new List<IOutWymiarElem>();
            }
            return _wymiaryWn;
         }
      }
      public IList<IOutWymiarElem> WymiaryMa
      {
         get
         {
            if (_wymiaryMa == null)
            {
               _wymiaryMa = new List<IOutWymiarElem>();
            }
            return _wymiaryMa;
         }
      }
      public string KontoWn { get; set; }
      public string KontoMa { get; set; }
      public decimal WartoscPLN { get; set; }
      public decimal WartoscWAL
      {
         get { return _wartoscWAL.HasValue ? _wartoscWAL.Value : WartoscPLN; }
         set { _wartoscWAL = value; }
      }
      public int IDWaluty
      {
         get { return _idWaluty.HasValue ? _idWaluty.Value : 1; }
         set { _idWaluty = value; }
      }
      public Fraction KursWaluty
      {
         // Reads 1, converted to Fraction, until a rate is assigned.
         get { return _kursWaluty.HasValue ? _kursWaluty.Value : 1; }
         set { _kursWaluty = value; }
      }
      public string NumerDowodu { get; set; }
      public string Opis { get; set; }
      #endregion Public Getter Properties
      #region Private Explicit Properties
      /// <summary>
      /// Through the interface, the dimension lists are read via the public properties, so they
      /// are never null.
      /// </summary>
      IEnumerable<IOutWymiarElem> IOutZapisElem.WymiaryWn
      {
         get { return WymiaryWn; }
      }
      IEnumerable<IOutWymiarElem> IOutZapisElem.WymiaryMa
      {
         get { return WymiaryMa; }
      }
      #endregion Private Explicit Properties
   }
}
