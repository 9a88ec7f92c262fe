using System.Text.Json.Serialization;

namespace BelraNo.Cms.Data.Bos;

/// <summary>
///     资源信息
/// </summary>
public class ResourceInfoBo
{
    /// <summary>
    ///     文件或文件夹名称
    /// </summary>
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    /// <summary>
    ///     文件或文件夹路径（相对于RootDir）
    /// </summary>
    [JsonPropertyName("path")]
    public string Path { get; set; } = string.Empty;

    /// <summary>
    ///     文件扩展名（包含点号，如.jpg）
    /// </summary>
    [JsonPropertyName("extension")]
    public string Extension { get; set; } = string.Empty;

    /// <summary>
    ///     是否是文件夹
    /// </summary>
    [JsonPropertyName("isDirectory")]
    public bool IsDirectory { get; set; } = false;
}
