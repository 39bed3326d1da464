/*
 * Hosts an MQTT broker inside ASP.NET Core, reachable by TCP on the default endpoint and by
 * WebSockets at /mqtt. ConfigureServices registers the broker and MqttController, which Configure
 * then receives and wires to the connection events. When a client subscribes to a scale data-in
 * topic, the handler looks up that scale's spool and publishes its details back to the scale.
 */
using Entity;
using LocalBackend;
using LocalBackend.Connection;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using MQTTnet;
using MQTTnet.AspNetCore;
using MQTTnet.Protocol;
using MQTTnet.Server;
using Newtonsoft.Json;
using System.Linq;
using Model;
using System.Linq.Expressions;

namespace MQTTnet.Samples.Server;
public class Startup
{
    public void Configure(IApplicationBuilder app, IWebHostEnvironment environment, MqttController mqttController)
    {
        app.UseRouting();

        app.UseEndpoints(
            endpoints =>
            {
                endpoints.MapConnectionHandler<MqttConnectionHandler>(
                    "/mqtt",
                    httpConnectionDispatcherOptions =>
                    {
                        // Echoes the first WebSocket subprotocol the client offers, or none when
                        // the list is empty.
                        httpConnectionDispatcherOptions.WebSockets.SubProtocolSelector = protocolList => protocolList.FirstOrDefault() ?? string.Empty;
                    });
            });

        app.UseMqttServer(
            server =>
            {
                // The validation handler only logs, so the connection stays accepted.
                server.ValidatingConnectionAsync += mqttController.ValidateConnection;
                server.ClientConnectedAsync += mqttController.OnClientConnected;
                server.ClientSubscribedTopicAsync += Server_ClientSubscribedTopicAsync;
            });
    }

    private Task Server_ClientSubscribedTopicAsync(ClientSubscribedTopicEventArgs arg)
    {
        if (arg.TopicFilter.Topic.Contains("scale") && arg.TopicFilter.Topic.Contains("datain"))
        {
            try
            {
                // The second path segment names the scale: for "scale/s1/datain", sp[1] is "s1",
                // which is matched against FilamentScale.Description. A topic without a slash
                // throws, and the exception is swallowed.
                string[] sp = arg.TopicFilter.Topic.Split("/");

                using DataContext dataContext = new DataContext();
                var scale = dataContext.FilamentScales.AsNoTracking().Where(x => x.Description == sp[1]).Include(x => x.FilamentSpool).ThenInclude(x => x.FilamentType).FirstOrDefault();
                if (scale != null)
                {
                    var weightoffset = scale?.FilamentSpool?.WeightOffset;
                    // int.Parse throws when the scale has no spool or a non-numeric identifier, so
                    // nothing is published in that case.
                    var identifier = int.Parse(scale?.FilamentSpool?.Identifier);
                    var color = scale?.FilamentSpool?.FilamentType?.Color ?? "";
                    var manufacturer = scale?.FilamentSpool?.FilamentType?.Manufacturer ?? "";
                    var type = scale?.FilamentSpool?.FilamentType?.Description ?? "";
                    // Without a spool or a WeightNew value, the new weight defaults to 1000.
                    var newWeight = scale?.FilamentSpool?.WeightNew ?? 1000d;

                    var info = new { WeightOffset = weightoffset, Identifier = identifier, Color = color, Manufacturer = manufacturer, Type = type, NewWeight = newWeight };

                    string json = JsonConvert.SerializeObject(info);
                    // Publishes to the scale's topic plus "/spool", for example
                    // "scale/s1/datain/spool".
                    MQTT.MqttClient.PublishStringAsync("scale/" + scale?.Description + "/datain" + "/spool", json);
                }
            }
            catch (Exception)
            {

            }
        }
        return Task.CompletedTask;
    }

    public void ConfigureServices(IServiceCollection services)
    {
        services.AddHostedMqttServer(
            optionsBuilder =>
            {
                optionsBuilder
                    .WithDefaultEndpoint();
            });
        services.AddMqttConnectionHandler();
        services.AddConnections();

        // It is registered as a singleton, so Configure receives the same instance whose handlers
        // are attached to the server.
        services.AddSingleton<MqttController>();
    }

    public class MqttController
    {
        public MqttController()
        {
        }

        public Task OnClientConnected(ClientConnectedEventArgs eventArgs)
        {
            Console.WriteLine($"Client '{eventArgs.ClientId}' connected.");
            return Task.CompletedTask;
        }

        public Task ValidateConnection(ValidatingConnectionEventArgs eventArgs)
        {
            Console.WriteLine($"Client '{eventArgs.ClientId}' wants to connect. Accepting!");
            return Task.CompletedTask;
        }
    }
}
