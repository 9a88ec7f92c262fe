/*
 * Covers the resource routes that list, delete, check, upload, read, write and download files
 * under the template folder of the shared host's resource root. Each test instance works in its
 * own randomly named folder, set up in the constructor with folders, a nested folder, a template
 * and two copies of a fixed byte array, so tests never see each other's files. Routes take paths
 * relative to the template folder and read form fields whose indexed names bind to lists; the
 * client sends the host's token as a bearer header, and the last test checks that a client without
 * it is refused.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using BelraNo.Cms.Data.Bos;

namespace BelraNo.Cms.Tests;

/// <summary>The resource manager on the template folder, through the host with the sign-in token.</summary>
[Collection(nameof(CmsHost))]
public class ResourceTests
{
    private readonly CmsHost _host;
    private readonly HttpClient _client;
    /// <summary>
    /// Eight hex characters of a new GUID, different for every test instance.
    /// </summary>
    private readonly string _dir = "res-" + Guid.NewGuid().ToString("N")[..8];
    /// <summary>
    /// Written as file content and compared back byte for byte.
    /// </summary>
    private static readonly byte[] Image = [0x89, 0x50, 0x4E, 0x47, 0, 1, 2, 255];

    public ResourceTests(CmsHost host)
    {
        _host = host;
        _client = host.CreateClient();
        _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", host.Token);
        Directory.CreateDirectory(Full("b-folder/inner"));
        Directory.CreateDirectory(Full("a-folder"));
        File.WriteAllText(Full("z.cshtml"), "<p>@Model.Title</p>");
        File.WriteAllBytes(Full("a-folder/logo.png"), Image);
        File.WriteAllBytes(Full("m.png"), Image);
    }

    /// <summary>
    /// Paths on disk sit under ResourceRoot, then the template folder, then this test's folder.
    /// </summary>
    private string Full(string path) => Path.Combine(_host.ResourceRoot, _host.Options.TemplateDir, _dir, path);

    /// <summary>
    /// Form fields such as Paths[0] and Paths[1] bind to one list on the server.
    /// </summary>
    private Task<HttpResponseMessage> Post(string route, params (string, string)[] fields) =>
        _client.PostAsync(route, new FormUrlEncodedContent(fields.Select(f => KeyValuePair.Create(f.Item1, f.Item2))));

    [Fact]
    public async Task ListGivesFoldersThenFilesByNameFilteredByExtension()
    {
        var all = await (await Post("resource-list", ("DirectoryPath", _dir))).Content.ReadFromJsonAsync<List<ResourceInfoBo>>();
        // Folders come before files, each sorted by name, paths start with a slash, and only
        // direct children appear, so b-folder/inner is not listed.
        Assert.Equal([($"/{_dir}/a-folder", true), ($"/{_dir}/b-folder", true), ($"/{_dir}/m.png", false), ($"/{_dir}/z.cshtml", false)],
            all!.Select(r => (r.Path, r.IsDirectory)));
        var png = await (await Post("resource-list", ("DirectoryPath", _dir), ("Extensions[0]", ".png"))).Content.ReadFromJsonAsync<List<ResourceInfoBo>>();
        // The extension filter drops z.cshtml but keeps both folders.
        Assert.Equal(["a-folder", "b-folder", "m.png"], png!.Select(r => r.Name));
        // A folder that does not exist is an error.
        Assert.Equal(HttpStatusCode.InternalServerError, (await Post("resource-list", ("DirectoryPath", _dir + "/none"))).StatusCode);
    }

    [Fact]
    public async Task DeleteRemovesFilesAndWholeFoldersAndRefusesAnEmptyList()
    {
        (await Post("delete-resource-list", ("Paths[0]", $"{_dir}/m.png"), ("Paths[1]", $"{_dir}/b-folder"))).EnsureSuccessStatusCode();
        // The folder goes together with its inner folder, and the file not named stays.
        Assert.False(File.Exists(Full("m.png")));
        Assert.False(Directory.Exists(Full("b-folder")));
        Assert.True(File.Exists(Full("z.cshtml")));
        // No paths at all, or a blank one, is refused with a server error.
        Assert.Equal(HttpStatusCode.InternalServerError, (await Post("delete-resource-list")).StatusCode);
        Assert.Equal(HttpStatusCode.InternalServerError, (await Post("delete-resource-list", ("Paths[0]", " "))).StatusCode);
    }

    [Fact]
    public async Task ExistingPathsComeBackRelativeAndADotDotSegmentStaysInTheRoot()
    {
        var found = await (await Post("get-exist-path-list", ("PathList[0]", $"{_dir}/m.png"), ("PathList[1]", $"{_dir}/none.png"),
            ("PathList[2]", $"{_dir}/a-folder"), ("PathList[3]", $"../../{_dir}/z.cshtml"))).Content.ReadFromJsonAsync<string[]>();
        // Only existing files come back, without a leading slash: the folder and the missing file
        // are left out, and the path starting with ../../ resolves inside the template folder to
        // z.cshtml.
        Assert.Equal([$"{_dir}/m.png", $"{_dir}/z.cshtml"], found!);
    }

    [Fact]
    public async Task UploadWritesEachFileUnderItsRelativePathInTheDirectory()
    {
        // The directory field names the target; each file's form field name is its relative path,
        // so pic.png lands in up/img/deep while its file name is only pic.png.
        using var form = new MultipartFormDataContent
        {
            { new StringContent($"/{_dir}/up"), "directory" },
            { new ByteArrayContent(Image), "img/deep/pic.png", "pic.png" },
            { new StringContent("text"), "note.txt", "note.txt" }
        };
        (await _client.PostAsync("update-resource-list", form)).EnsureSuccessStatusCode();
        Assert.Equal(Image, File.ReadAllBytes(Full("up/img/deep/pic.png")));
        Assert.Equal("text", File.ReadAllText(Full("up/note.txt")));

        // ".." segments are dropped here too, so the files stay in the directory given.
        using var dotDot = new MultipartFormDataContent
        {
            { new StringContent($"../{_dir}/up"), "directory" },
            { new StringContent("kept"), "../../kept.txt", "kept.txt" }
        };
        (await _client.PostAsync("update-resource-list", dotDot)).EnsureSuccessStatusCode();
        // The dot-dot segments in both the directory and the field name are dropped, so the file
        // lands directly in up.
        Assert.Equal("kept", File.ReadAllText(Full("up/kept.txt")));
    }

    [Fact]
    public async Task TextIsReadAndWritten()
    {
        // get-text returns the raw file text and set-text replaces it.
        Assert.Equal("<p>@Model.Title</p>", await (await Post("get-text", ("Path", $"{_dir}/z.cshtml"))).Content.ReadAsStringAsync());
        (await Post("set-text", ("Path", $"{_dir}/z.cshtml"), ("Content", "<b>new</b>"))).EnsureSuccessStatusCode();
        Assert.Equal("<b>new</b>", File.ReadAllText(Full("z.cshtml")));
    }

    [Fact]
    public async Task TheDownloadUrlGivesTheFileAsAnAttachment()
    {
        // The route answers with a URL as plain text, which the same client then fetches.
        var url = await (await Post("get-download-resource-url", ("FilePath", $"{_dir}/a-folder/logo.png"))).Content.ReadAsStringAsync();
        var download = await _client.GetAsync(url);
        Assert.Equal(HttpStatusCode.OK, download.StatusCode);
        Assert.Equal("attachment; filename=logo.png", download.Content.Headers.ContentDisposition!.ToString());
        Assert.Equal(Image, await download.Content.ReadAsByteArrayAsync());
        // A missing file gives 404 and a missing filePath a server error.
        Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync($"download-resource?filePath={_dir}/none.png")).StatusCode);
        Assert.Equal(HttpStatusCode.InternalServerError, (await _client.GetAsync("download-resource")).StatusCode);
    }

    [Fact]
    public async Task EveryRouteRefusesWithoutTheToken()
    {
        var anonymous = _host.CreateClient();
        // A client made without the bearer header gets 401 from every POST route and from the
        // download route.
        foreach (var route in new[] { "resource-list", "delete-resource-list", "get-exist-path-list", "update-resource-list", "get-text", "set-text", "get-download-resource-url" })
            Assert.Equal(HttpStatusCode.Unauthorized, (await anonymous.PostAsync(route, new FormUrlEncodedContent([]))).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await anonymous.GetAsync($"download-resource?filePath={_dir}/m.png")).StatusCode);
    }
}
