/*
 * Carries one ad's display data: a title, a description, an optional link, a media path and its
 * kind, which defaults to an image.
 */
using BelraNo.Cms.Enums;

namespace BelraNo.Cms.Data.Dtos
{
    public class CmsAdContentDto
    {
        public string Desc { get; set; } = string.Empty;
        public string Title { get; set; } = string.Empty;
        public string? Link { get; set; }
        public AdTypeEnum Type { get; set; } = AdTypeEnum.IMAGE;
        public string Path { get; set; } = string.Empty;
    }
}
