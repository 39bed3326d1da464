using System.Diagnostics;
using System.Net;
using Xunit;

namespace API.Tests;

/// <summary>Job 20: backup create and upload; the upload stops the program, so it runs on a second copy of it.</summary>
[Collection("App")]
public class BackupTests
{
    private readonly AppFixture _app;
    public BackupTests(AppFixture app) => _app = app;

    private static (Process Process, HttpClient Http) StartCopy(string dir)
    {
        var url = "http://127.0.0.1:" + AppFixture.FreePort();
        var process = Process.Start(new ProcessStartInfo("dotnet") { ArgumentList = { "API.Tests.dll", "--urls", url }, WorkingDirectory = dir, RedirectStandardOutput = true });
        process.BeginOutputReadLine();
        var http = new HttpClient { BaseAddress = new Uri(url) };
        AppFixture.WaitFor(() => http.GetAsync("/").Result.IsSuccessStatusCode, 60);
        return (process, http);
    }

    [Fact]
    public async Task Backup_UploadStopsTheProgramAndTheNextStartImportsIt()
    {
        await _app.Post("/api/printergroups", new { name = "BackupMarker" });
        var zip = await _app.Http.GetByteArrayAsync("/api/backup/create");

        var dir = Path.Combine(Path.GetTempPath(), "3dmes-backup-" + Guid.NewGuid().ToString("N"));
        foreach (var file in Directory.GetFiles(AppFixture.BaseDir, "*", SearchOption.AllDirectories))
        {
            var relative = Path.GetRelativePath(AppFixture.BaseDir, file);
            if (relative.StartsWith("data")) continue;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(dir, relative)));
            File.Copy(file, Path.Combine(dir, relative));
        }
        try
        {
            var (first, http) = StartCopy(dir);
            Assert.DoesNotContain("BackupMarker", await http.GetStringAsync("/api/printergroups"));
            var form = new MultipartFormDataContent { { new ByteArrayContent(zip), "file", "data.zip" } };
            Assert.Equal(HttpStatusCode.OK, (await http.PostAsync("/api/backup/upload", form)).StatusCode);
            Assert.True(first.WaitForExit(30000));
            Assert.True(File.Exists(Path.Combine(dir, "data", "import", "data.db")));

            var (second, http2) = StartCopy(dir);
            try
            {
                Assert.Contains("BackupMarker", await http2.GetStringAsync("/api/printergroups"));
                Assert.False(Directory.Exists(Path.Combine(dir, "data", "import")));
            }
            finally
            {
                second.Kill();
            }
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }
}
