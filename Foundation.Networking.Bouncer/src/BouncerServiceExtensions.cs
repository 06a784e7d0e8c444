/*
 * Wires IBouncerClient into dependency injection as a typed HttpClient that is configured from one
 * options instance.
 */
using System;
using Microsoft.Extensions.DependencyInjection;

namespace Foundation.Networking.Bouncer;

public static class BouncerServiceExtensions
{
    public static IServiceCollection AddBouncerClient(
        this IServiceCollection services,
        BouncerClientOptions options)
    {
        // This check runs at registration, so a missing URL fails at startup rather than on the
        // first request.
        if (string.IsNullOrWhiteSpace(options.BaseUrl))
        {
            throw new System.InvalidOperationException("BouncerClientOptions.BaseUrl is required.");
        }

        services.AddSingleton(options);
        services.AddHttpClient<IBouncerClient, BouncerClient>(c =>
        {
            c.BaseAddress = new System.Uri(options.BaseUrl);
            // With the default of 10, each request is cancelled after 10 seconds.
            c.Timeout = TimeSpan.FromSeconds(options.TimeoutSeconds);
        });

        return services;
    }
}
