/*
 * Limits how many publish steps run at once, using one process-wide SemaphoreSlim. RunAsync lets
 * errors propagate, while RunUnitAsync records them in PublishReport and returns normally. Both
 * release the permit in finally. Neither can be nested: awaiting a gate call inside another can
 * wait forever once all permits are taken.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BelraNo.Cms.ContentMan.Publish.Supports;

/// <summary>
/// 发布减负闸：有界并发 + 单任务容错 + 统计，避免各发布动作并发爆资源
/// </summary>
internal static class PublishGate
{
    /// <summary>
    /// The semaphore is built on first use from PublishConcurrency, so later option changes are not
    /// seen. A value of 0 or below becomes 1.
    /// </summary>
    private static readonly Lazy<SemaphoreSlim> GateLazy = new(() =>
        new SemaphoreSlim(Math.Max(1, MkApp.GetOptions<CmsSettingsOptions>().PublishConcurrency)));

    private static SemaphoreSlim Gate => GateLazy.Value;

    /// <summary>
    /// 在闸口内执行（并发上限由配置控制）
    /// </summary>
    internal static async Task RunAsync(Func<Task> work)
    {
        await Gate.WaitAsync();
        try
        {
            await work();
        }
        finally
        {
            Gate.Release();
        }
    }

    /// <summary>
    /// 单任务容错：吞异常（登记统计），不打断并发/后续任务
    /// </summary>
    internal static async Task RunUnitAsync(string desc, Func<Task> work)
    {
        await Gate.WaitAsync();
        try
        {
            await work();
        }
        catch (Exception e)
        {
            PublishReport.Fail(desc, e);
        }
        finally
        {
            Gate.Release();
        }
    }
}
