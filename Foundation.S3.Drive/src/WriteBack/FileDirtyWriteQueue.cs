using System;
using System.Runtime.CompilerServices;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Linq;
using System.Net.Http;
using Microsoft.Extensions.Logging;
using Foundation.RemoteDrive.Cache;

namespace Foundation.S3.Drive.WriteBack
{
    /// <summary>
    /// Durable dirty-write queue: an append-only log file in the mount's cache dir. Every
    /// mutation is journalled before it's acknowledged, so a pending upload survives a process
    /// crash / machine reboot and is picked up again at next startup.
    /// <para>
    /// File layout: <c>&lt;cacheDir&gt;/dirty.jsonl</c>, one JSON object per line:
    /// <c>{kind:"add", id, rec:{...}}</c> | <c>{kind:"done", id}</c> | <c>{kind:"fail", id, err}</c>.
    /// On startup the log is replayed to build the set of pending records, then compacted (rewritten
    /// to contain only the pending <c>add</c> lines) so the file doesn't grow unbounded. Happens
    /// in the ctor.
    /// </para>
    /// </summary>
    public sealed class FileDirtyWriteQueue : IDisposable
    {
        /// <summary>
        /// Guards _pending, _nextId and _appendStream. Every journal append happens under this
        /// lock, so lines never interleave.
        /// </summary>
        private readonly object _gate = new object();
        private readonly Dictionary<long, DirtyWriteRecord> _pending = new();
        private readonly string _logPath;
        private readonly ILogger _log;
        private long _nextId;
        private FileStream? _appendStream;

        /// <summary>
        /// Replay and compaction must finish before the append stream opens. Otherwise
        /// the compaction rewrite would conflict with the open handle.
        /// </summary>
        public FileDirtyWriteQueue(string directory, ILogger? log = null)
        {
            if (string.IsNullOrEmpty(directory)) throw new ArgumentNullException(nameof(directory));
            _log = log;
            Directory.CreateDirectory(directory);
            _logPath = Path.Combine(directory, "dirty.jsonl");
            // Throws if the log file is unreadable or cannot be rewritten. Malformed lines are
            // skipped rather than failing.
            LoadCompactAndReconcile();
            // Open for append once at startup.
            _appendStream = new FileStream(_logPath, FileMode.Append, FileAccess.Write, FileShare.Read);
        }

        public IReadOnlyList<DirtyWriteRecord> List()
        {
            // Ordered by EnqueuedUtc, not by Id. Equal timestamps keep no guaranteed order.
            lock (_gate) return _pending.Values.OrderBy(r => r.EnqueuedUtc).ToList(); // insertion order
        }

        public int PendingCount { get { lock (_gate) return _pending.Count; } }

        public DirtyWriteRecord Enqueue(DirtyWriteRecord rec)
        {
            if (rec == null) throw new ArgumentNullException(nameof(rec));
            // The Id is assigned here and overwrites any caller-set value. The record is in memory
            // before the add line is written. If Append throws, the record stays pending in memory
            // but not on disk.
            lock (_gate) { rec.Id = ++_nextId; _pending[rec.Id] = rec; Append(new Op { Kind = "add", Id = rec.Id, Rec = rec }); return rec; }
        }

        public void MarkComplete(long id)
        {
            lock (_gate)
            {
                // Writes "done" only for an id that is actually pending. Duplicate or unknown
                // completes leave the log unchanged.
                if (_pending.Remove(id))
                    Append(new Op { Kind = "done", Id = id });
            }
        }

        public void MarkFailed(long id, string error)
        {
            lock (_gate)
            {
                // Unlike MarkComplete, a "fail" line is written even for an unknown id. On replay
                // such lines are ignored.
                if (_pending.TryGetValue(id, out var r)) { r.Attempts++; r.LastError = error; }
                Append(new Op { Kind = "fail", Id = id, Err = error });
            }
        }

        /// <summary>
        /// Caller holds <c>_gate</c> — every public method takes the lock before calling Append.
        /// The stream is opened with FileShare.Read, so other processes can read dirty.jsonl
        /// but cannot write to it.
        /// </summary>
        private void Append(Op op)
        {
            // Op contains no newline once serialized, so one op is one line. That line-per-op
            // shape is what replay relies on.
            var line = JsonSerializer.Serialize(op, s_json) + "\n";
            var bytes = System.Text.Encoding.UTF8.GetBytes(line);
            _appendStream!.Write(bytes, 0, bytes.Length);
            // Flushes on every op so that the line reaches the OS before the call returns. A crash
            // can lose at most a partially written last line, which replay skips.
            _appendStream.Flush();
        }

        /// <summary>
        /// Reads the existing log, reconstructs pending records, and rewrites the file
        /// compactly (only pending <c>add</c> lines). Caller single-threaded.
        /// </summary>
        private void LoadCompactAndReconcile()
        {
            // Locked for consistency with the other methods, though the only caller is the
            // constructor.
            lock (_gate)
            {
                _pending.Clear();
                long maxId = 0;
                if (File.Exists(_logPath))
                {
                    foreach (var line in File.ReadLines(_logPath))
                    {
                        if (string.IsNullOrWhiteSpace(line)) continue;
                        Op? op;
                        // Corrupt or truncated lines, such as a torn final write, are skipped so
                        // that one bad line cannot block startup.
                        try { op = JsonSerializer.Deserialize<Op>(line, s_json); } catch { continue; }
                        if (op == null) continue;
                        switch (op.Kind)
                        {
                            case "add":
                                if (op.Rec == null) continue;
                                // Keyed by Rec.Id, not op.Id. A duplicate add for the same id
                                // replaces the earlier record.
                                _pending[op.Rec.Id] = op.Rec;
                                if (op.Rec.Id > maxId) maxId = op.Rec.Id;
                                break;
                            // A done line for an unknown id is a no-op. A done that comes before
                            // its add in the file would leave that record pending.
                            case "done": _pending.Remove(op.Id); break;
                            case "fail":
                                if (_pending.TryGetValue(op.Id, out var r)) { r.Attempts++; r.LastError = op.Err; }
                                break;
                        }
                    }
                }
                // Only add lines raise maxId. New ids therefore continue after the highest id ever
                // journalled as added, including records dropped below.
                _nextId = maxId;
                // Reconcile: if a scratch is missing, the upload can't resume — drop the record.
                // Writers have not started yet, so no enqueues can race this loop.
                var lost = _pending.Values.Where(r => string.IsNullOrEmpty(r.ScratchPath) || !File.Exists(r.ScratchPath)).Select(r => r.Id).ToList();
                foreach (var id in lost)
                {
                    _log?.LogWarning("FileDirtyWriteQueue: dropping pending upload id={Id} key='{Key}' — scratch file missing, cannot resume.", id, Foundation.LogScrubber.Key(_pending[id].Key));
                    _pending.Remove(id);
                }
                if (lost.Count > 0 || HasReplayableHistory())
                    _log?.LogInformation("FileDirtyWriteQueue: {Pending} upload(s) pending after restart ({Dropped} dropped as unrecoverable).", _pending.Count, lost.Count);
                // Compact: rewrite as nothing but the surviving pending adds.
                var rewritten = _pending.Values.OrderBy(r => r.Id).Select(rec => JsonSerializer.Serialize(new Op { Kind = "add", Id = rec.Id, Rec = rec }, s_json)).ToList();
                // Replaces the whole file. Attempts and LastError from the replayed fail lines
                // are kept inside each rewritten add record. An empty pending set leaves an empty
                // file.
                var tmpPath = _logPath + ".tmp";
                using (var fs = new FileStream(tmpPath, FileMode.Create, FileAccess.Write, FileShare.None))
                using (var sw = new StreamWriter(fs))
                {
                    foreach (var l in rewritten) sw.WriteLine(l);
                    sw.Flush();
                    fs.Flush(true);
                }
                File.Move(tmpPath, _logPath, true);
            }
        }

        private bool HasReplayableHistory()
        {
            // True exactly when uploads survived the replay.
            try { return _pending.Count > 0; } catch { return false; }
        }

        public void Dispose()
        {
            lock (_gate)
            {
                // Errors from flush or dispose are swallowed so that Dispose never throws. Setting
                // the stream to null makes a second Dispose a no-op.
                try { _appendStream?.Flush(); } catch { }
                try { _appendStream?.Dispose(); } catch { }
                _appendStream = null;
            }
        }

        /// <summary>
        /// Case-insensitive reading tolerates lines that differ only in property-name casing.
        /// </summary>
        private static readonly JsonSerializerOptions s_json = new() { PropertyNameCaseInsensitive = true };

        /// <summary>
        /// One journal entry on disk. The property names are the on-disk format of dirty.jsonl.
        /// </summary>
        private sealed class Op
        {
            public string? Kind { get; set; }   // "add" | "done" | "fail"
            public long Id { get; set; }
            public DirtyWriteRecord? Rec { get; set; }
            public string? Err { get; set; }
        }
    }
}
