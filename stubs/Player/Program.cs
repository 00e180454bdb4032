// Stand-in for Unity's player (not rebuilt here): Player <AppClass> [<StreamingAssets folder>], then commands on standard input.
using System;

public static class Program
{
    public static int Main(string[] pArgs)
    {
        if (pArgs.Length < 1)
        {
            Console.Error.WriteLine("Usage: Player <AppClass> [<StreamingAssets folder>]");
            return 2;
        }
        PlayerHost lHost = new PlayerHost();
        try
        {
            Console.Write(lHost.Start(pArgs[0], pArgs.Length > 1 ? pArgs[1] : "StreamingAssets"));
        }
        catch (ArgumentException lException)
        {
            Console.Error.WriteLine(lException.Message);
            return 1;
        }
        string lLine;
        while ((lLine = Console.ReadLine()) != null)
        {
            Console.Write(lHost.Execute(lLine));
            Console.Out.Flush();
        }
        return 0;
    }
}
