using System;
using System.IO;

/// <summary>Starts the game and runs typed commands from a file (first argument) or standard input.</summary>
public static class Program
{
    public static void Main(string[] args)
    {
        GameHost.Start();
        TextReader reader = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        string line;
        while ((line = reader.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            GameHost.Execute(line);
        }
    }
}
