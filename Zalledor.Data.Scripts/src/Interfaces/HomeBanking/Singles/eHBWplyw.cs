/*
 * Three-valued enum numbered -1, 0 and 1, where an unset field defaults to 0, HBWPLYW_UNKNOWN.
 */
namespace Zalledor.Data.Scripts.Interfaces.HomeBanking.Singles
{
    public enum eHBWplyw
    {
        HBWPLYW_ROZCHOD = -1, HBWPLYW_UNKNOWN = 0, HBWPLYW_PRZYCHOD = 1,
    }
}
