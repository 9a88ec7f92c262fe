/*
 * Maps slash-separated client paths onto the file system under MkApp.GetResourceRoot() joined with
 * a configured RootPath, then lists, deletes, checks and uploads files at those locations. Every
 * operation resolves its paths through ResolvePath. Listings and existence checks turn results
 * back into client paths by stripping the resolved root from full names. An upload first builds an
 * in-memory tree of nested dictionaries from each form file's name. SaveFileEntity then walks that
 * tree recursively, creating directories and writing files.
 */
using BelraNo.Cms.Data.Bos;
using BelraNo.Cms.Data.Vos;
using Microsoft.AspNetCore.Http;

namespace BelraNo.Cms.Services
{
    public class ResourceServiceImpl : IResourceService
    {
        /// <summary>
        /// Slash-separated subpath placed between the application resource root and every client
        /// path.
        /// </summary>
        private readonly string RootPath;
        public ResourceServiceImpl(string rootPath)
        {
            RootPath = rootPath;
        }

        public string ResolvePath(string path = "")
        {
            // With RootPath "cms/res" and path "img/../a.png", the segments are cms, res, img and
            // a.png: ".." is dropped, not applied. An empty path adds one empty segment, and
            // Path.Combine with "" leaves the result unchanged, so it resolves to the root.
            var pathSegments = RootPath.Split("/").Concat(path.Split("/").Where(segment => segment != ".."));
            var completePath = MkApp.GetResourceRoot();
            foreach (var pathSegment in pathSegments)
            {
                completePath = Path.Combine(completePath, pathSegment);
            }
            return completePath;
        }

        /// <summary>
        /// 获得文件详情
        /// </summary>
        /// <param name="queryResourceListVo"></param>
        /// <returns></returns>
        public IList<ResourceInfoBo> GetResourceList(QueryResourceListVo queryResourceListVo)
        {
            // The resolved root is stripped from each FullName below to produce client-relative
            // paths.
            var basePath = ResolvePath("");
            var directoryInfo = new DirectoryInfo(this.ResolvePath(queryResourceListVo.DirectoryPath));
            if (!directoryInfo.Exists)
            {
                throw new DirectoryNotFoundException("当前路径不存在");
            }
            //获得文件夹详情
            var directoryList = directoryInfo.GetDirectories().OrderBy(subDirectoryInfo => subDirectoryInfo.Name).Select(subDirectoryInfo => new ResourceInfoBo()
            {
                Name = subDirectoryInfo.Name,
                Path = subDirectoryInfo.FullName.Replace(basePath, "").ReplaceAll("\\\\", "/"),
                IsDirectory = true
            });
            //获得文件详情
            var fileList = directoryInfo.GetFiles()
                .OrderBy(fileInfo => fileInfo.Name)
                .Select(fileInfo => new ResourceInfoBo()
                {
                    Name = fileInfo.Name,
                    Path = fileInfo.FullName.Replace(basePath, "").ReplaceAll("\\\\", "/"),
                    Extension = fileInfo.Extension,
                    IsDirectory = false,
                });

            // FileInfo.Extension keeps its leading dot, so filters must look like ".png". Only
            // files are filtered, and directories are always returned.
            if (queryResourceListVo.Extensions.Count > 0)
            {
                fileList = fileList.Where(file => queryResourceListVo.Extensions.Contains(file.Extension));
            }

            // Directories come first, each group sorted by name, and ToList runs the deferred
            // queries.
            return directoryList.Concat(fileList).ToList();
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="paths"></param>
        /// <exception cref="ArgumentException"></exception>
        public void DeleteResourceList(List<string> paths)
        {
            // Blank entries are removed before the count check, so a list holding only blanks also
            // throws.
            paths = paths.Where(item => !string.IsNullOrWhiteSpace(item)).ToList();
            if (!(paths.Count() > 0))
                throw new ArgumentException("请传入需要删除的路径");
            foreach (var path in paths)
            {
                var computePath = ResolvePath(path);
                // Files are deleted directly and directories recursively with their contents;
                // paths that match neither are skipped without error.
                if (File.Exists(computePath))
                {
                    File.Delete(computePath);
                }
                else if (Directory.Exists(computePath))
                {
                    Directory.Delete(computePath, true);
                }
            }
        }

        public string[] GetExistPathList(string[] pathList)
        {
            var basePath = ResolvePath("");
            // Only existing files are kept, not directories. Stripping the root leaves a leading
            // separator that Substring(1) removes: "/r/img/a.png" under root "/r" becomes
            // "/img/a.png" and then "img/a.png".
            return pathList.Select(ResolvePath).Where(File.Exists).Select(path => path.Replace(basePath, "").ReplaceAll("\\\\", "/")).Select(path => path.Substring(1)).ToArray();
        }

        /// <summary>
        /// 更新文件列表
        /// </summary>
        /// <param name="directory"></param>
        /// <param name="files"></param>
        public void UploadResourceList(string directory, IEnumerable<IFormFile> files)
        {
            if (directory.StartsWith("/"))
            {
                directory = directory.Substring(1);
            }
            // Directory names map to nested dictionaries and file names map to their IFormFile.
            var fileEntity = new Dictionary<string, object>();
            foreach (var file in files)
            {
                var entity = fileEntity;
                // A field name such as "docs/img/a.png" yields the directories docs and img and
                // the file a.png; blank and ".." directory segments are discarded.
                var path = file.Name.Split("/");
                var fileName = path[path.Length - 1];
                path = path[0..^1].Where(item => !string.IsNullOrWhiteSpace(item) && item != "..").ToArray();
                foreach (var item in path)
                {

                    if (!entity.TryGetValue(item, out var value))
                    {
                        value = new Dictionary<string, object>();
                        entity.Add(item, value);
                    }
                    // A name already holding a file cannot be descended into, so the mixed
                    // structure is rejected.
                    if (value is Dictionary<string, object> tempEntity)
                    {
                        entity = tempEntity;
                    }
                    else
                    {
                        throw new InvalidOperationException("目录结构存在问题");
                    }

                }
                // Dictionary.Add throws if this level already has the name, for example two
                // uploads of the same file or a file named like a sibling directory.
                entity.Add(fileName, file);
            }
            SaveFileEntity(fileEntity, ResolvePath(directory));
        }

        /// <summary>
        /// Recurses depth-first, creating each directory before writing the files inside it.
        /// </summary>
        internal static void SaveFileEntity(Dictionary<string, object> dictionary, string directoryPath)
        {
            foreach (var (key, value) in dictionary)
            {
                var path = Path.Combine(directoryPath, key);
                switch (value)
                {
                    case Dictionary<string, object> entity:
                        {
                            if (!Directory.Exists(path))
                            {
                                // A file standing where a directory is needed is removed so
                                // CreateDirectory can succeed.
                                if (File.Exists(path))
                                    File.Delete(path);
                                Directory.CreateDirectory(path);
                            }
                            SaveFileEntity(entity, path);
                            break;
                        }
                    case IFormFile file:
                        {
                            // FileMode.Create truncates any existing file, so uploads overwrite
                            // files with the same name.
                            using var fileStream = new FileStream(path, FileMode.Create);
                            file.CopyTo(fileStream);
                            break;
                        }
                }
            }
        }
    }
}
