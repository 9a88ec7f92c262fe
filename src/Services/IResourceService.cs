/*
 * Contract for mapping client paths onto disk under a resource root, and for listing, deleting,
 * uploading and checking files there.
 */
using BelraNo.Cms.Data.Bos;
using BelraNo.Cms.Data.Vos;
using Microsoft.AspNetCore.Http;

namespace BelraNo.Cms.Services
{
    public interface IResourceService
    {
        string ResolvePath(string path = "");
        IList<ResourceInfoBo> GetResourceList(QueryResourceListVo queryResourceListVo);
        void DeleteResourceList(List<string> paths);
        void UploadResourceList(string directory, IEnumerable<IFormFile> files);
        string[] GetExistPathList(string[] pathList);
    }
}
