// The start: does Unity's part for the game's scripts (see README.md).
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        Console.WriteLine("host: started");
        return 0;
    }
}
