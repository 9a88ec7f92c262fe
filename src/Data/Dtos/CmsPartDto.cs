/*
 * Describes a part with an optional parent, menu and home flags, SEO text and a page size that
 * defaults to 10; a subclass turns it into a menu tree node for SqlSugar.
 */
using SqlSugar;

namespace BelraNo.Cms.Data.Dtos
{
    public class CmsPartDto
    {
        public long Id { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Title { get; set; } = string.Empty;
        public long? ParentId { get; set; }
        public int? IsShowMenu { get; set; } = 1;
        public string? Content { get; set; }
        public string? Url { get; set; }
        public int IsHome { get; set; }
        public string SeoKeywords { get; set; } = string.Empty;
        public string SeoDesc { get; set; } = string.Empty;
        public int PageSize { get; set; } = 10;
    }

    public class CmsPartMenuDto : CmsPartDto
    {
        /// <summary>
        /// Marks Id as the key that SqlSugar tree building matches ParentId against; new hides the
        /// base Id so that the attribute applies.
        /// </summary>
        [SugarColumn(IsTreeKey = true)]
        public new long Id { get; set; }

        /// <summary>
        /// Not mapped to a column; it holds the child parts once the tree is built.
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public List<CmsPartMenuDto> Child { get; set; } = new List<CmsPartMenuDto>();

    }
}
