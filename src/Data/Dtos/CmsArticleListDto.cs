/*
 * Holds a list of articles and a separate total record count, both starting empty.
 */
namespace BelraNo.Cms.Data.Dtos
{
    public class CmsArticleListDto
    {
        public List<CmsArticleDto> List { get; set; } = new List<CmsArticleDto>();
        public int TotalRecCount { get; set; } = 0;
    }
}
