namespace BelraNo.Cms.Data.Vos;

/// <summary>
/// Lists one folder of the resource root; an empty Extensions list keeps every file.
/// </summary>
public class QueryResourceListVo
{
    public string DirectoryPath { get; set; } = string.Empty;
    public List<string> Extensions { get; set; } = new List<string>();
}

/// <summary>
/// Files and folders to delete, relative to the resource root.
/// </summary>
public class DeleteResourceVo
{
    public List<string> Paths { get; set; } = new List<string>();
}

/// <summary>
/// Paths to check for existence, relative to the resource root.
/// </summary>
public class GetExistPathListVo
{
    public string[] PathList { get; set; } = Array.Empty<string>();
}

public class GetResourceTextVo
{
    public string Path { get; set; } = string.Empty;
}

public class SetResourceTextVo
{
    public string Path { get; set; } = string.Empty;
    public string Content { get; set; } = string.Empty;
}

public class GetDownloadResourceUrlVo
{
    public string FilePath { get; set; } = string.Empty;
}
