/*
 * Runs a separate generic host on Kestrel: port 1883 carries MQTT connections, and port 8883 is a
 * plain endpoint. The request pipeline comes from the API's Startup class.
 */
using API;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;
using MQTTnet.AspNetCore;
using System.Threading.Tasks;

namespace MQTTnet.Samples.Server;

public static class Server_Simple_Samples
{
    public static Task Start_Server_With_WebSockets_Support()
    {
        var hostBuilder = Host.CreateDefaultBuilder()
            .ConfigureWebHostDefaults(webBuilder =>
            {
                webBuilder.UseKestrel(o =>
                {
                    //This call binds the endpoint for MQTT connections with default 
                    //settings.
                    o.ListenAnyIP(1883, l => l.UseMqtt());
                    // Without UseMqtt, this port serves the Startup pipeline over a normal
                    // connection.
                    o.ListenAnyIP(8883);
                })
                .UseStartup<Startup>();
            });

        // RunConsoleAsync returns a task that completes only when the host shuts down.
        return hostBuilder.RunConsoleAsync();
    }
}
