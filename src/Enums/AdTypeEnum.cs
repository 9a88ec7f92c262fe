namespace BelraNo.Cms.Enums;

/// <summary>
/// 广告类型
/// </summary>
public enum AdTypeEnum
{
    /// <summary>
    /// 图片广告
    /// </summary>
    IMAGE = 1,

    /// <summary>
    /// 视频广告
    /// </summary>
    VIDEO = 2
}
