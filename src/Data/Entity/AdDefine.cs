using BelraNo.Dataview;

namespace BelraNo.Cms.Data.Entity;


/// <summary>
/// 广告定义
/// </summary>
[SugarTable("mk_cms_ad_defines")]
[SugarIndex("unique_{table}_Key", nameof(Key), OrderByType.Asc,true)]
public class AdDefine:BaseEntity
{
    /// <summary>
    ///  KEY值
    /// </summary>
    [SugarColumn(ColumnName = "key", Length = 50)]
    public string Key { get; set; } = string.Empty;
    /// <summary>
    /// 备注
    /// </summary>
    [SugarColumn(ColumnName = "desc", Length = 50)]
    public string Desc { get; set; } = string.Empty;

    /// <summary>
    /// 广告位宽度
    /// </summary>
    [SugarColumn(ColumnName = "width",IsNullable = true, Length = 255)]
    public string? Width { get; set; }
    /// <summary>
    /// 广告位高度
    /// </summary>
    [SugarColumn(ColumnName = "height",IsNullable = true, Length = 255)]
    public string? Height { get; set; }
    
    /// <summary>
    /// 广告内容
    /// </summary>
    [Navigate(NavigateType.OneToMany,nameof(AdContent.AdDefineId))]
    [CascadeSave]
    [CascadeDelete]
    public List<AdContent>? Contents { get; set; } 

}
