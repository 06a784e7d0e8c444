/*
 * Enumerations for classifying procedures, their stages and eZdarzenieUstawienia values; each of
 * the three procedure and stage enums ends with an Unknown member.
 */
namespace UrlopPlugin.Enums
{
    public enum eProcedureStageType
    {
        ProposeStage,
        ProposeCancelStage,
        AcceptStage,
        Unknown
    }

    public enum eProcedureCancellationStageType
    {
        AcceptStage,
        Unknown
    }

    public enum eZdarzenieUstawienia
    {
        RozpoczecieUrlopu,
        ZakonczenieUrlopu
    }

    public enum eProcedureType
    {
        VacationPropose,
        VacationCancellation,
        Unknown
    }
}
