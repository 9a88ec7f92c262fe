/*
 * Response item for one recruitment posting returned by the list endpoint.
 */
namespace BelraNo.Cms.Data.Dtos;

public class RecruitmentDto
{
    public long Id { get; set; }

    public long JobTypeId { get; set; }

    public long RegionId { get; set; }

    public string Title { get; set; } = string.Empty;

    public string JobTypeDesc { get; set; } = string.Empty;

    public string RegionDesc { get; set; } = string.Empty;

    public string Address { get; set; } = string.Empty;

    public string Description { get; set; } = string.Empty;

    /// <summary>
    /// An array, whereas the Recruitment entity stores a single Tag string; defaults to empty
    /// rather than null.
    /// </summary>
    public string[] Tags { get; set; } = Array.Empty<string>();
}
