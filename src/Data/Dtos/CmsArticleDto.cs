/*
 * Carries one article's display data: its title, flags, optional atlas pictures and tags, media
 * paths, text, SEO fields and release details.
 */
namespace BelraNo.Cms.Data.Dtos
{
    public class CmsArticleDto
    {
        public string Title { get; set; } = string.Empty;
        /// <summary>
        /// These flags are ints rather than bools, and each starts at 0, so a flag that is never
        /// set reads as off.
        /// </summary>
        public int IsNew { get; set; } = 0;
        public int IsTop { get; set; } = 0;
        public int IsHotRecommend { get; set; } = 0;

        /// <summary>
        /// Atlas and Tags stay null when they are not set, while Title defaults to an empty string.
        /// </summary>
        public List<CmsArticleAtlasDto>? Atlas { get; set; }

        public List<CmsTagDto>? Tags { get; set; }

        public string? Cover { get; set; }
        public string? Banner { get; set; }
        public string? SubTitle { get; set; }
        public string? Content { get; set; }
        public string? Desc { get; set; }
        public string? Url { get; set; }
        public string? SeoKeywords { get; set; }
        public string? SeoDesc { get; set; }
        public string? CategoryPartTitle { get; set; }

        public DateTime? ReleaseDate { get; set; }
        public string? Author { get; set; }
        public string? LocationDesc { get; set; }
        public string? DownloadPath { get; set; }
    }
}
