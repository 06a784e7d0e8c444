using Zalledor.Internal.Enums;

namespace Zalledor.Data.DB.Entity.Models
{
    /// <summary>
    /// A named API access profile: the employee its calls are forced to run as, and whether its
    /// clients count as an external system of the given application type.
    /// </summary>
    public class ApiProfil
    {
        public string Nazwa { get; set; }
        public int? WymuszonyPracownikID { get; set; }
        public bool TraktujJakoSystemZewnetrzny { get; set; }
        public TypAplikacjiMobilnej TypAplikacji { get; set; }
    }
}
