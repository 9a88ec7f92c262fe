namespace BelraNo.Cms.Publish;

/// <summary>
/// 栏目发布模板类型枚举
/// </summary>
public enum PartTemplateTypeEnum
{
    /// <summary>
    /// 类型封面
    /// </summary>
    COVER = 1,

    /// <summary>
    /// 类型列表
    /// </summary>
    LIST = 2
}
