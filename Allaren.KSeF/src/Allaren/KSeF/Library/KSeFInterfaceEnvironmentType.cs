/*
 * Target KSeF environment: test, demo or production.
 */
namespace Allaren.KSeF.Library
{
    public enum KSeFInterfaceEnvironmentType
    {
        Test,

        Demo,

        Production
    }
}
