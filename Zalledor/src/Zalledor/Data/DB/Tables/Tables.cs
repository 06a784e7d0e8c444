using System.Collections.Generic;

namespace Zalledor.Data.DB.Tables
{
    // The record interfaces of the tables, with the members their users read.

    public interface IFirma : ITableRecordDefinition
    {
    }

    public interface IKlient : ITableRecordDefinition
    {
    }

    public interface IPowiat : ITableRecordDefinition
    {
    }

    public interface IPracownik : ITableRecordDefinition
    {
    }

    public interface IWaluta : ITableRecordDefinition
    {
    }

    public interface ITowar : ITableRecordDefinition
    {
        string Nazwa { get; }
    }

    public interface IDokument : ITableRecordDefinition
    {
        string PelnyNumer { get; }
        IEnumerable<ITranselem> TranselemyDlaDokument { get; }
    }

    public interface ITranselem : ITableRecordDefinition
    {
        string Nazwa { get; }
        int TowarID { get; }
        decimal WartoscNettoWalutaDok { get; }
        decimal WartoscVatWalutaDok { get; }
        IDokument Dokument { get; }
        IPartia Partia { get; }
        /// <summary>
        /// The items this item is linked to.
        /// </summary>
        IEnumerable<ITranselem> TranselemyDlaSkojlog { get; }
        /// <summary>
        /// The FIFO moves of this item.
        /// </summary>
        IEnumerable<IRuchFifo> RuchyFifoDlaPozycjaDokumentu { get; }
        /// <summary>
        /// The item this item is linked with (e.g. the commercial item of a storage item).
        /// </summary>
        ITranselem Skojlog { get; }
    }

    public interface IPartia : ITableRecordDefinition
    {
        string NumerSeryjny { get; }
        ITowar Towar { get; }
        /// <summary>
        /// The batch this batch refers to.
        /// </summary>
        IPartia PartiaRef { get; }
    }

    public interface IRuchFifo
    {
        IPartia PartiaWZ { get; }
        IPartia PartiaPZ { get; }
        /// <summary>
        /// The move this move takes its goods from.
        /// </summary>
        IRuchFifo WykorzystanyRuch { get; }
    }
}
