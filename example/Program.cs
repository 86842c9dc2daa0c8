// The engine's part, and no more.
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        string line;
        while ((line = Console.In.ReadLine()) != null) { }
        return 0;
    }
}
