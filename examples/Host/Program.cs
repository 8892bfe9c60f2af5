// The engine's part of the start: the GameObject that carries AppMain, then the player loop with the console host.
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        new GameObject("AppMain").AddComponent<AppMain>();
        ConsoleHost.Run(Console.In, Console.Out);
    }
}
