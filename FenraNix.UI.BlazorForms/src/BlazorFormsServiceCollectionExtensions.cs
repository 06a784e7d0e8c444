/*
 * Hook for registering the UI's services; it adds nothing and returns the same collection.
 */
using Microsoft.Extensions.DependencyInjection;

namespace FenraNix.UI.BlazorForms
{
    public static class BlazorFormsServiceCollectionExtensions
    {
        public static IServiceCollection AddFenraNixUI(this IServiceCollection services)
        {
            // None so far...

            return services;
        }
    }
}
