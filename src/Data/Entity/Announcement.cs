/*
 * Maps announcements to the mk_cms_announcements table, with a title of up to 50 characters and
 * content of up to 1000. Inserts omit the validity flag, so new rows take the column default of 1.
 */
using BelraNo.Dataview;
using SqlSugar;

namespace BelraNo.Cms.Data.Entity;


[SugarTable("mk_cms_announcements")]
public class Announcement : BaseEntity,IValidDataFilter
{
    [SugarColumn(ColumnName = "title", Length = 50)]
    public string Title { get; set; } = string.Empty;

    [SugarColumn(ColumnName = "content", Length = 1000)]
    public string Content { get; set; } = string.Empty;

    
    /// <summary>
    /// 是否有效
    /// </summary>
    [SugarColumn(ColumnName = "valid", ColumnDataType = "tinyint", Length = 1, DefaultValue = "1",
        IsOnlyIgnoreInsert = true)]
    public YesOrNoEnum Valid { get; set; }
}
