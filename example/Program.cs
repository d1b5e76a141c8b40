using System;

/// <summary>
/// `dotnet run --project example` starts the game and reads commands from standard input, one a
/// line; `-- sa` runs the components' example instead.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        if (args.Length > 0 && args[0] == "sa")
        {
            SaExample.Run();
            return;
        }
        Host.Start();
        string line;
        while ((line = Console.ReadLine()) != null) Host.Execute(line);
    }
}
