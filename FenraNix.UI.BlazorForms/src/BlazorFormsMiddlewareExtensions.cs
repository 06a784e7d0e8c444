/*
 * Registers the UI platform for an ASP.NET Core app. Every overload funnels into the last one,
 * which initializes the server-side platform with the startup callback and then lets the caller
 * configure the platform instance. The builder is returned unchanged so calls can be chained.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using FenraNix.UI.BlazorForms.Utils;
using FenraNix.UI.Platform;
using Microsoft.AspNetCore.Builder;

namespace FenraNix.UI.BlazorForms
{
    public static class BlazorFormsMiddlewareExtensions
    {
        public static IApplicationBuilder UseFenraNixUI(this IApplicationBuilder builder, Func<Task> startup)
        {
            // A startup callback without a token is wrapped to ignore the token. A null callback
            // stays null rather than becoming a lambda that would call null.
            Func<CancellationToken, Task> f = startup == null
                ? null
                : t => startup();

            return UseFenraNixUI(builder, f);
        }
        public static IApplicationBuilder UseFenraNixUI(this IApplicationBuilder builder, Func<CancellationToken, Task> startup)
        {
            return UseFenraNixUI(builder, null, startup);
        }
        public static IApplicationBuilder UseFenraNixUI(this IApplicationBuilder builder, Action<UIPlatform> platformBuilder, Func<Task> startup)
        {
            Func<CancellationToken, Task> f = startup == null
                ? null
                : t => startup();
            return UseFenraNixUI(builder, platformBuilder, f);
        }
        public static IApplicationBuilder UseFenraNixUI(this IApplicationBuilder builder, Action<UIPlatform> platformBuilder, Func<CancellationToken, Task> startup)
        {
            ServerSideBlazorFormsPlatform.Initialize(startup);

            platformBuilder?.Invoke(BlazorFormsPlatform.Instance);

            return builder;
        }
    }
}
