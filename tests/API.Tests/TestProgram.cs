using LocalBackend.Middleware;

namespace API.Tests;

/// <summary>Starts a second copy of the program (for the backup upload, which stops it), behind the gate the way the suite passes it.</summary>
public static class TestProgram
{
    public static void Main(string[] args)
    {
        // Set before start-up, so this copy's gate takes the suite's token.
        ControlMiddleware.Token = "test";
        Program.Main(args);
    }
}
