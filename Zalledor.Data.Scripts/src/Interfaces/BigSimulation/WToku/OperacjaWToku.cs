/*
 * Represents one in-progress operation as a read-only record. Derived classes fill the protected
 * fields and the properties expose them. A default destination is turned into null, and total
 * weight and volume are derived from the quantity. Each instance draws its OrderID from
 * MainOrder.OrderIDGenerator when constructed, and IDOrderDocSrc wraps the stored transaction
 * number as a document identifier.
 */
using System.Collections.Generic;
using Zalledor.Data.DB.Tables;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Input;
using Zalledor.Data.Scripts.Interfaces.BigSimulation.Allaren;
using Zalledor.Internal.Enums;

namespace Zalledor.Data.Scripts.Interfaces.BigSimulation.WToku
{
   public class OperacjaWToku : IOperacjaWToku
   {
      protected AllarenObjectID _IDMiejscaDst;
      protected PartiaObjectID _idPartiiPZ;
      protected AllarenObjectID _idTowaru;
      protected int _idtrans;
      protected decimal _ilosc;
      protected decimal _wagaBazowa;
      protected decimal _objetoscBazowa;

      public OperacjaWToku()
         : base()
      {
         // Assigned once here; OrderID has no setter, so it cannot change afterwards.
         this.OrderID = MainOrder.OrderIDGenerator();
      }

      public AllarenObjectID IDTowaru { get { return _idTowaru; } }
      public PartiaObjectID IDPartiiPZ { get { return _idPartiiPZ; } }
      /// <summary>
      /// A field left at its default value means no destination and is reported as null rather than
      /// as a default identifier.
      /// </summary>
      public AllarenObjectID? IDMiejscaDst { get { return EqualityComparer<AllarenObjectID>.Default.Equals(this._IDMiejscaDst, default(AllarenObjectID)) ? (AllarenObjectID?)null : this._IDMiejscaDst; } }
      public decimal Ilosc { get { return _ilosc; } }
      /// <summary>
      /// Example: Ilosc 4 with WagaBazowa 2.5 gives Waga 10; Objetosc is computed the same way from
      /// ObjetoscBazowa.
      /// </summary>
      public decimal Waga { get { return this.Ilosc * this.WagaBazowa; } }
      public decimal WagaBazowa
      {
         get
         {
            return _wagaBazowa;
         }
      }
      public decimal Objetosc { get { return this.Ilosc * this.ObjetoscBazowa; } }
      public decimal ObjetoscBazowa
      {
         get
         {
            return _objetoscBazowa;
         }
      }

      #region IInputOrder Members

      public int OrderID { get; }
      public AllarenObjectID IDOrderDocSrc { get { return new AllarenObjectID(eDataType.dokument, _idtrans); } }

      #endregion
   }
}
