// The start: Valheim's part around the plugin, played frame by frame. The words given are typed into the search field.
using System;
using UnityEngine;

// Runs the host's script: it opens the inventory, clicks the search button, types the command-line
// words joined by spaces, presses Enter and clicks the button again. After each step it prints
// what was drawn and the crafting list, and it prints Chat.instance.HasFocus() across the frames
// around Enter.
InventoryGui gui = Host.StartScene();
Host.LoadPlugin();
gui.Show();
Time.PlayFrame();
Print("Opened the inventory at a crafting station");

Host.Click("Button");
Print("Clicked the search button");

// With no arguments the query is empty, so Type plays no frames.
string query = string.Join(" ", args);
Host.Type(query);
Print($"Typed \"{query}\"");
Console.WriteLine($"Chat.instance.HasFocus(): {Chat.instance.HasFocus()}");

Host.Press(KeyCode.Return);
Console.WriteLine($"Pressed Enter. HasFocus() after that frame: {Chat.instance.HasFocus()}");
Time.PlayFrame();
Console.WriteLine($"HasFocus() after the next frame: {Chat.instance.HasFocus()}");
Time.PlayFrame();
Console.WriteLine($"HasFocus() after the frame after: {Chat.instance.HasFocus()}");

Host.Click("Button");
Print("Clicked ×");

static void Print(string step)
{
    Console.WriteLine($"== {step}");
    foreach ((string kind, Rect rect, string text) in GUI.Drawn)
    {
        Console.WriteLine($"   drew {kind} at {rect} {text}");
    }

    Console.WriteLine($"   crafting list: {string.Join(", ", Host.Rows())}");
}
