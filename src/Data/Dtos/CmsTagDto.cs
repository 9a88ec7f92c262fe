/*
 * Holds one tag's text and an optional icon, as attached to an article.
 */
namespace BelraNo.Cms.Data.Dtos
{
    public class CmsTagDto
    {
        public string Tag { get; set; } = string.Empty;
        public string? Icon { get; set; }
    }
}
