/*
 * Holds article search criteria and paging. IsShowList starts at 1 rather than null, and paging
 * defaults to page 1 with 10 items, for LanguageId 0.
 */
namespace BelraNo.Cms.Data.Vos;

public class ArticleSearchVo
{
    public string? TitleKeyword { get; set; }
    public string? DescKeyword { get; set; }
    public string? ContentKeyword { get; set; }
    public long? PartId { get; set; }

    public string? Author { get; set; }

    public int? IsShowList { get; set; } = 1;
    public DateTime? StartDate { get; set; }
    public DateTime? EndDate { get; set; }
    public int? IsTop { get; set; }
    public int? IsHotRecommend { get; set; }

    public int LanguageId { get; set; } = 0;
    public int PageSize { get; set; } = 10;
    public int PageNo { get; set; } = 1;
}
