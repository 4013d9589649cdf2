// The program's start: dotnet run --project example [-- --url PAGE_URL] [--save FILE]
// It reads the session's commands from standard input and ends at quit or at the end of input.
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        string url = Host.DefaultUrl, save = "savegame.txt";
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--url") url = args[i + 1];
            else if (args[i] == "--save") save = args[i + 1];
            else { Console.Error.WriteLine("usage: example [--url PAGE_URL] [--save FILE]"); return 2; }
        }

        var host = new Host(url, save, Console.Out);
        string line;
        while (!host.HasQuit && (line = Console.ReadLine()) != null)
        {
            host.Execute(line);
        }
        if (!host.HasQuit) host.Execute("quit");
        return 0;
    }
}
