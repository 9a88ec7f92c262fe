namespace BelraNo.Cms.ContentMan;

/// <summary>
/// Route placeholders are matched literally, double braces included. PublishHelper replaces pid and
/// cid with hashes.
/// </summary>
internal static class Constants
{
    /// <summary>
    /// 模版后缀
    /// </summary>
    public const string TemplateExtensionName = ".cshtml";

    /// <summary>
    /// 发布路由栏目ID参数名
    /// </summary>
    public const string PartIdArgName = "{{pid}}";

    /// <summary>
    /// 发布路由内容ID参数名
    /// </summary>
    public const string ContentIdArgName = "{{cid}}";

    /// <summary>
    /// 发布路由页码参数名
    /// </summary>
    public const string PageNoArgName = "{{pager}}";
}
