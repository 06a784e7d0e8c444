// Stand-in for the Bouncer lease server that Foundation.Networking.Bouncer (part 028) talks to;
// the server itself is not in this repo. A small in-memory server on 127.0.0.1 holding leases
// with expiry and refresh, share-mode opens and byte-range locks, and checking X-Bouncer-Key.
// Usage: BouncerServer --port 5080 [--key SECRET]   (no key: requests without the header pass)
await BouncerServer.ServerApp.Build(args).RunAsync();
