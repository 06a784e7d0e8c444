/*
 * A ping request with no fields and a reply carrying a single DateTime value.
 */
using System;

namespace Foundation.Shell.Contracts.V1.Wire;

public record PingRequest;

public record PingResponse(DateTime ServerTimeUtc);
