/*
 * Asks an update service whether a build newer than the hard-coded _version exists, sending the
 * caller's token as a bearer credential. It maps the reply to a VersionCheckClass.
 */
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Net;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace LocalBackend.Data;
public class VersionCheckClass
{
    public int Found { get; set; }
    public string CurrentVersion { get; set; } = string.Empty;
    public string NewestVersion { get; set; } = string.Empty;
    public int State { get; set; }
}

public static class VersionCheck
{
    private static readonly string _version = "1.1.1.0";

    public static async Task<VersionCheckClass> CheckVersion(string token)
    {
        var options = new RestClientOptions("https://updates.example");

        using var client = new RestClient(options);
        var request = new RestRequest("api/VersionChecks/" + _version);
        request.AddHeader("Authorization", "Bearer " + token);
        RestResponse response = await client.ExecuteAsync(request);

        if (response.StatusCode == HttpStatusCode.OK)
        {
            VersionCheckClass versionCheckClass = JsonConvert.DeserializeObject<VersionCheckClass>(response.Content);
            return versionCheckClass;
        }
        else if (response.StatusCode == 0)
        {
            // RestSharp reports status 0 when no HTTP response arrived, for example on a
            // connection failure, and this case is marked with Found 3. Any other non-OK status
            // gives Found 0.
            return new VersionCheckClass() { Found = 3 };
        }
        return new VersionCheckClass() { Found = 0 };
    }
}
