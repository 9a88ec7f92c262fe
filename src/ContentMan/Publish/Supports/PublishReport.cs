/*
 * Keeps process-wide publish counters. Successes and skips are counted with Interlocked, and
 * failures are kept as "desc => message" strings in a ConcurrentBag. Snapshot returns all three as
 * an anonymous object with ok, skipped and failed.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace BelraNo.Cms.ContentMan.Publish.Supports;

/// <summary>
/// 发布统计：成功/跳过/失败分桶，支撑单任务容错并便于运维观察
/// </summary>
internal static class PublishReport
{
    private static readonly ConcurrentBag<string> FailureList = new();
    private static int _success, _skipped;

    internal static void Reset()
    {
        FailureList.Clear(); _success = 0; _skipped = 0;
    }

    internal static void Ok() => Interlocked.Increment(ref _success);

    internal static void Skip() => Interlocked.Increment(ref _skipped);

    internal static void Fail(string desc, Exception e) => FailureList.Add(desc + " => " + e.Message);

    internal static object Snapshot() => new { ok = _success, skipped = _skipped, failed = FailureList.ToArray() };
}
