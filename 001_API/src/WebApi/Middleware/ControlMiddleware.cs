/*
 * Lets every request through once the static Token is set; until then, paths under /api get a 401
 * "Not Authenticated" text reply. The version and backup-creation paths are let through first, so
 * they are answered even without a Token.
 */
using Microsoft.AspNetCore.Diagnostics;
using Serilog;

namespace LocalBackend.Middleware;

public class ControlMiddleware
{
    private readonly RequestDelegate _next;
    public static string? Token { get; set; } = null;
    
    public ControlMiddleware(RequestDelegate next)
    {
        _next = next;
    }
    
    public async Task InvokeAsync(HttpContext context)
    {
        // StartsWithSegments matches whole path segments, so /api/version/x is let through but
        // /api/versions is not.
        if (context.Request.Path.StartsWithSegments("/api/version"))
        {
            await _next(context);
            return;
        }
        
        if (context.Request.Path.StartsWithSegments("/api/backup/create"))
        {
            await _next(context);
            return;
        }
        
        // Only whether Token is null is tested here, and paths outside /api are never blocked.
        if (Token == null)
        {
            if (context.Request.Path.StartsWithSegments("/api"))
            {
                context.Response.StatusCode = 401;
                await context.Response.WriteAsync("Not Authenticated");
                return;
            }
        }

        await _next(context);
    }
}
