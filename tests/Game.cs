using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The plugin keeps static state and Harmony patches once: load it once, as BepInEx does, and open a fresh
// inventory at a crafting station for each test.
internal static class Game
{
    internal static readonly string LoadLog;

    static Game()
    {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        // Only output written during the load is captured, so LoadLog holds just the load
        // messages.
        Console.SetOut(log);
        Host.LoadPlugin();
        Console.SetOut(console);
        LoadLog = log.ToString();
    }

    internal static InventoryGui Open()
    {
        InventoryGui gui = Host.StartScene();
        gui.Show();
        // One frame lets the inventory lay out before tests read positions.
        Time.PlayFrame();
        return gui;
    }

    internal static bool Drew(string kind)
    {
        return GUI.Drawn.Exists(drawn => drawn.kind == kind);
    }

    internal static string FieldText()
    {
        return GUI.Drawn.Find(drawn => drawn.kind == "TextField").text;
    }
}
