using System.Net;
using Xunit;

namespace API.Tests;

/// <summary>Job 20: backup create and upload; the upload stops the program, so it runs on a second copy of it.</summary>
[Collection("App")]
public class BackupTests
{
    private readonly AppFixture _app;
    public BackupTests(AppFixture app) => _app = app;

    [Fact]
    public async Task Backup_UploadStopsTheProgramAndTheNextStartImportsIt()
    {
        await _app.Post("/api/printergroups", new { name = "BackupMarker" });
        var zip = await _app.Http.GetByteArrayAsync("/api/backup/create");

        var dir = AppFixture.NewCopy();
        try
        {
            var (first, http) = AppFixture.StartCopy(dir);
            Assert.DoesNotContain("BackupMarker", await http.GetStringAsync("/api/printergroups"));
            var form = new MultipartFormDataContent { { new ByteArrayContent(zip), "file", "data.zip" } };
            Assert.Equal(HttpStatusCode.OK, (await http.PostAsync("/api/backup/upload", form)).StatusCode);
            Assert.True(first.WaitForExit(30000));
            Assert.True(File.Exists(Path.Combine(dir, "data", "import", "data.db")));

            var (second, http2) = AppFixture.StartCopy(dir);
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
