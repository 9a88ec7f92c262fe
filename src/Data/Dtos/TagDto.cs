/*
 * Minimal id and tag text pair for a tag.
 */
namespace BelraNo.Cms.Data.Dtos;

public class TagDto
{
    public long Id { get; set; }

    public string Tag { get; set; } = string.Empty;
}
