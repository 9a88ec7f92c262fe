/*
 * Id and description pairs for the job type and region lookup endpoints.
 */
namespace BelraNo.Cms.Data.Dtos;

public class JobTypeDto
{
    public long Id { get; set; }

    public string Desc { get; set; } = string.Empty;
}

public class RegionDto
{
    public long Id { get; set; }

    public string Desc { get; set; } = string.Empty;
}
