/*
 * Exposes authenticated HTTP endpoints for browsing, deleting, uploading, reading and writing
 * files under the resource root, handing path resolution and directory work to IResourceService.
 * Text reads and writes call ResolvePath and then touch the file system directly. Downloading
 * takes two requests. A POST builds a route path to the GET download-resource action, with the
 * file path URL-encoded into its query. The GET request then decodes that path, resolves it and
 * sends the file bytes back.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Routing;
using BelraNo.Cms.Data.Vos;
using BelraNo.Cms.Services;
using System.Net;

namespace BelraNo.Cms.Controllers
{
    [ApiDescriptionSettings(Order = 999)]
    [Authorize]
    public class ResourceController : ControllerBase
    {
        public static string RESOURCE_DOWNLOAD_CACHE_KEY_PREFIX = "Cms:Resource:Download";

        private readonly IResourceService ResourceService;
        private readonly LinkGenerator LinkGenerator;

        public ResourceController(IResourceService resourceService, LinkGenerator linkGenerator)
        {
            this.ResourceService = resourceService;
            this.LinkGenerator = linkGenerator;
        }

        [HttpPost]
        [Route("resource-list")]
        public IList<Data.Bos.ResourceInfoBo> GetResourceList(QueryResourceListVo queryResourceListVo)
        {
            return this.ResourceService.GetResourceList(queryResourceListVo);
        }

        [HttpPost]
        [Route("delete-resource-list")]
        public void DeleteResourceList(DeleteResourceVo deleteResourceVo)
        {
            this.ResourceService.DeleteResourceList(deleteResourceVo.Paths);
        }

        [HttpPost]
        [Route("get-exist-path-list")]
        public string[] GetExistPathList(GetExistPathListVo getExistPathListVo)
        {
            return ResourceService.GetExistPathList(getExistPathListVo.PathList);
        }

        [HttpPost]
        [Route("update-resource-list")]
        public void UploadResourceList(IFormCollection form)
        {
            // A missing "directory" field becomes an empty string, which the service resolves to
            // the resource root itself; sub-paths of each file come from the form field names.
            if (!form.TryGetValue("directory", out var directory))
            {
                directory = "";
            }
            ResourceService.UploadResourceList(directory.ToString(), form.Files);
        }

        [HttpPost]
        [Route("get-text")]
        public string GetText(GetResourceTextVo getResourceTextVo)
        {
            // The path is resolved under the resource root with ".." segments dropped; a missing
            // file makes ReadAllText throw rather than return empty.
            return System.IO.File.ReadAllText(ResourceService.ResolvePath(getResourceTextVo.Path));
        }

        [HttpPost]
        [Route("set-text")]
        public void SetText(SetResourceTextVo setResourceTextVo)
        {
            // WriteAllText creates or overwrites the file, but its parent directory must already
            // exist.
            System.IO.File.WriteAllText(ResourceService.ResolvePath(setResourceTextVo.Path), setResourceTextVo.Content);
        }

        [HttpPost]
        [Route("get-download-resource-url")]
        public string GetDownloadResourceUrl(GetDownloadResourceUrlVo getDownloadResourceUrlVo)
        {
            // The path is encoded by hand and then again as a query value; model binding undoes
            // one layer and DownloadResource decodes the other.
            return this.LinkGenerator.GetPathByAction(HttpContext, "download-resource", "resource", new
            {
                filePath = WebUtility.UrlEncode(getDownloadResourceUrlVo.FilePath),
            })!;
        }

        [HttpGet("download-resource")]
        [ActionName("download-resource")]
        public IActionResult DownloadResource(string filePath)
        {
            // This undoes the manual UrlEncode applied in GetDownloadResourceUrl.
            filePath = WebUtility.UrlDecode(filePath);
            // A blank path is refused here instead of resolving to the root directory.
            if (string.IsNullOrWhiteSpace(filePath))
                throw new Exception("请传入路径");
            var wholePath = ResourceService.ResolvePath(filePath);
            if (!System.IO.File.Exists(wholePath))
                return this.NotFound();
            var fileName = Path.GetFileName(wholePath);
            // The name is URL-encoded so characters outside the header's allowed set can travel in
            // Content-Disposition.
            Response.Headers.Append("Content-Disposition", "attachment; filename=" + WebUtility.UrlEncode(fileName));
            // The whole file is buffered in memory so the file handle is closed before the
            // response is written.
            var memoryStream = new MemoryStream();
            using (var fileStream = new FileStream(wholePath, FileMode.Open, FileAccess.Read))
            {
                fileStream.CopyTo(memoryStream);
            }
            // Without rewinding, the result would read from the end of the stream and send an
            // empty body.
            memoryStream.Seek(0, SeekOrigin.Begin);
            return new FileStreamResult(memoryStream, "application/octet-stream");
        }
    }
}
