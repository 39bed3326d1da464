/*
 * Sets up the API's services and its HTTP request pipeline. ConfigureServices registers the
 * controllers with Newtonsoft JSON, Swagger, the DataContext and the backend services as
 * singletons. Configure then starts the separate MQTT host, puts the middleware in order, and
 * resolves each singleton once so that it is created at startup and not on first use. Requests
 * that end in a 404 and look like frontend routes are served index.html instead.
 */
using LocalBackend.Data;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.OpenApi.Models;
using Entity;
using Model;
using MQTTnet.AspNetCore;
using MQTTnet.Samples.Server;
using Newtonsoft.Json;
using Serilog;
using System;
using System.IO;

namespace API;

public class Startup
{
    private readonly string allowOrigin = "allowOrigin";
    public Startup(IConfiguration configuration)
    {
        Configuration = configuration;
    }

    public IConfiguration Configuration { get; }

    /// <summary>
    /// Configures the service.
    /// </summary>
    public void ConfigureServices(IServiceCollection services)
    {
        // ReferenceLoopHandling.Ignore skips references that loop back, so cyclic navigation
        // properties on entities serialize without throwing, and AddControllersAsServices lets the
        // container build the controllers.
        services.AddControllers()
            .AddNewtonsoftJson(options =>
                options.SerializerSettings.ReferenceLoopHandling = ReferenceLoopHandling.Ignore)
            .AddControllersAsServices();

        services.AddEndpointsApiExplorer();
        services.AddSwaggerGen();
        services.AddDbContext<DataContext>();

        // Each singleton is created only once per application, and only when something first
        // resolves it; the GetService calls in Configure force that to happen.
        services.AddSingleton<LocalBackend.Startup.StartSetup>();
        services.AddSingleton<LocalBackend.Filament>();
        services.AddSingleton<LocalBackend.Connection.MQTT>();
        services.AddSingleton<InfluxWriteService>();
        services.AddSingleton<LocalBackend.Helper>();
        services.AddSingleton<LocalBackend.KlipperScheduler>();
        services.AddSingleton<LocalBackend.TasmotaScheduler>();
        services.AddSingleton<LocalBackend.BambuScheduler>();
        services.AddSingleton<LocalBackend.Scheduler.IScheduler,LocalBackend.Scheduler.Scheduler>();
        services.AddSingleton<LocalBackend.Connection.Websocket>();
        
    }


    /// <summary>
    /// Configures the environment and request pipeline
    /// </summary>
    public void Configure(
    IApplicationBuilder app,
    IWebHostEnvironment env)
    {
        // Starts a second host that listens for MQTT; its returned task is not awaited, so
        // Configure carries on.
        Server_Simple_Samples.Start_Server_With_WebSockets_Support();

        // Registered first, so this middleware sees every request before the rest of the pipeline
        // does.
        app.UseMiddleware<LocalBackend.Middleware.ControlMiddleware>();

        if (env.IsDevelopment())
        {
            app.UseDeveloperExceptionPage();
            app.UseSwagger();
            app.UseSwaggerUI(c => c.SwaggerEndpoint("/swagger/v1/swagger.json", "API v1"));
        }

        // Runs the rest of the pipeline first and looks at the status code afterwards.
        app.Use(async (context, next) =>
        {
            await next();

            // For a 404 whose path has no file extension and does not start with /api/, the path
            // is changed to /index.html and the pipeline runs again. For example /printers/3 gets
            // the frontend page, while /api/x and /logo.png stay 404.
            if (context.Response.StatusCode == 404)
            {
                // Überprüfe, ob die Anfrage für eine bestimmte Datei oder Route ist
                if (!Path.HasExtension(context.Request.Path.Value) && !context.Request.Path.Value.StartsWith("/api/"))
                {
                    // Gewünschtes Log
                    Console.WriteLine("Frontend request for: " + context.Request.Host.ToString());

                    // Setze den Pfad auf index.html
                    context.Request.Path = "/index.html";
                    await next();
                }
            }
        });

        // UseDefaultFiles must come before UseStaticFiles so that a request for "/" is rewritten
        // to a default file that UseStaticFiles then serves.
        app.UseDefaultFiles();
        app.UseStaticFiles();

        app.UseRouting();
        // Allows any origin, method and header; placed between UseRouting and UseEndpoints, as
        // CORS middleware must be.
        app.UseCors(builder =>
        {
            builder.AllowAnyOrigin()
                .AllowAnyMethod()
                .AllowAnyHeader();
        });

        app.UseDefaultFiles();
        // The results are thrown away; these calls only make the container build each singleton
        // now.
        app.ApplicationServices.GetService<LocalBackend.Startup.StartSetup>();
        app.ApplicationServices.GetService<LocalBackend.Connection.MQTT>();
        app.ApplicationServices.GetService<LocalBackend.Scheduler.IScheduler>();
        app.ApplicationServices.GetService<LocalBackend.KlipperScheduler>();
        app.ApplicationServices.GetService<LocalBackend.TasmotaScheduler>();
        app.ApplicationServices.GetService<LocalBackend.BambuScheduler>();
        app.ApplicationServices.GetService<InfluxWriteService>();
        app.ApplicationServices.GetService<LocalBackend.Connection.Websocket>();

        var baseDir = AppDomain.CurrentDomain.BaseDirectory;
        Console.WriteLine($"Base Directory: {baseDir}");

        // Serves the files in the wwwroot folder under the base directory at the /wwwroot path,
        // without a default-file lookup.
        app.UseFileServer(new FileServerOptions
        {
            FileProvider = new Microsoft.Extensions.FileProviders.PhysicalFileProvider(
            Path.Combine(baseDir, "wwwroot")),
            RequestPath = "/wwwroot",
            EnableDefaultFiles = false
        });

        app.UseEndpoints(endpoints =>
        {
            endpoints.MapControllers();
        });
    }
}
