using BelraNo.Cms.Enums;
using BelraNo.Dataview;


namespace BelraNo.Cms.Data.Entity;


/// <summary>
/// 广告内容
/// </summary>
[SugarTable("mk_cms_ad_contents")]
public class AdContent : BaseEntity, IDataSortFilter
{
    /// <summary>
    /// 广告定义id
    /// </summary>
    [SugarColumn(ColumnName = "ad_define_id")]
    public long AdDefineId { get; set; }

    /// <summary>
    /// 备注
    /// </summary>
    [SugarColumn(ColumnName = "desc", Length = 50)]
    public string Desc { get; set; } = string.Empty;


    /// <summary>
    ///  标题
    /// </summary>
    [SugarColumn(ColumnName = "title", Length = 250)]
    public string Title { get; set; } = string.Empty;

    /// <summary>
    /// 类型
    /// </summary>
    [SugarColumn(ColumnName = "type", ColumnDataType = "int", Length = 1, ColumnDescription = "内容类型:1图片,2视频 ",
        DefaultValue = "1")]
    public AdTypeEnum Type { get; set; } = AdTypeEnum.IMAGE;

    /// <summary>
    /// 地址
    /// </summary>
    [SugarColumn(ColumnName = "path", Length = 255)]
    public string Path { get; set; } = string.Empty;

    /// <summary>
    /// 标题(语言1)
    /// </summary>
    [SugarColumn(ColumnName = "title_1", Length = 250, IsNullable = true)]
    public string? Title1 { get; set; }

    /// <summary>
    /// 广告图片路径(语言1)
    /// </summary>
    [SugarColumn(ColumnName = "path_1", Length = 255, IsNullable = true)]
    public string? Path1 { get; set; }

    /// <summary>
    /// 链接
    /// </summary>
    [SugarColumn(ColumnName = "link", Length = 255, IsNullable = true)]
    public string? Link { get; set; }


    /// <summary>
    /// 额外链接(语言1)
    /// </summary>
    [SugarColumn(ColumnName = "link_1", Length = 255, IsNullable = true)]
    public string? Link1 { get; set; }

    /// <summary>
    /// 排序序号
    /// </summary>
    [SugarColumn(ColumnName = "sort_no", ColumnDescription = "排序序号", DefaultValue = "0")]
    public long SortNo { get; set; } = 0;
}
