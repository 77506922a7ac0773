using System;
using System.Linq;

// The host's part: runs one job, as the scene of that job would, and prints what came back.
// Usage: dotnet run --project example -- JOB [FILE]   (FILE: JOB.json by default; JOB: arena, pvp2, pvp3, pvp4, friendboss, guide,
// monsters, hud, carousel, sdk, platform, switching; each is the class <Job>Job in this folder)
public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length == 0)
        {
            Console.Error.WriteLine("usage: dotnet run --project example -- JOB [FILE]");
            return 2;
        }
        var job = typeof(Program).Assembly.GetTypes().FirstOrDefault(t => string.Equals(t.Name, args[0] + "Job", StringComparison.OrdinalIgnoreCase));
        if (job == null)
        {
            Console.Error.WriteLine("unknown job: " + args[0]);
            return 2;
        }
        job.GetMethod("Run").Invoke(null, new object[] { args.Length > 1 ? args[1] : args[0].ToLowerInvariant() + ".json" });
        return 0;
    }
}
