// The start: runs the game with the plug-in loaded, then reads the user's input lines (see
// GameHost.Execute) from standard input until it ends.
using System;
using System.IO;
using System.Reflection;
using BepInEx;
using debugunlocker;
using UnityEngine;

var plugin = GameHost.Start(args.Length > 0 ? args[0] : Directory.GetCurrentDirectory());
var info = plugin.GetType().GetCustomAttribute<BepInPlugin>();
Console.WriteLine($"Loaded {info.Name} {info.Version} ({info.GUID})");
Console.WriteLine($"DebugConsoleAllowed: {Game.DebugConsole.DebugConsoleAllowed}, FreeLookAllowed: {UnityEngine.Object.FindFirstObjectByType<Game.FreeLookCamera>().FreeLookAllowed}");

string line;
while ((line = Console.ReadLine()) != null)
{
    if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
    int errors = EngineHost.Errors.Count;
    try { string shown = GameHost.Execute(line); if (shown != null) Console.WriteLine(shown); }
    catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException) { Console.WriteLine("bad input: " + line); }
    for (int i = errors; i < EngineHost.Errors.Count; i++) Console.WriteLine("error: " + EngineHost.Errors[i].Message);
}
