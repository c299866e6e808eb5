// The host: `dotnet run --project host [-- SCENE]` starts at "Load" (or SCENE) and reads commands
// from stdin, one a line (see Session.Run).
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        using var session = Session.Start(Console.Out, args.Length > 0 ? args[0] : "Load");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            try { session.Run(line); }
            catch (Exception e) { Console.WriteLine(e is FormatException || e is IndexOutOfRangeException ? "bad arguments: " + line.Trim() : "error: " + e); }
        }
        return 0;
    }
}
