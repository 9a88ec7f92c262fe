/*
 * Holds one atlas picture of an article: its key, title and file path.
 */
namespace BelraNo.Cms.Data.Dtos
{
    public class CmsArticleAtlasDto
    {
        public string Key { get; set; } = string.Empty;
        public string Title { get; set; } = string.Empty;
        public string Path { get; set; } = string.Empty;
    }
}
