// The host's part, done with the stand-ins in stubs/: Valheim's scene (a player at a crafting station who knows
// a few recipes), BepInEx's loading of the plugin, and the user's clicks and keys, one frame each.
using System.Collections.Generic;
using NORRONEX.SearchOnProduction;
using UnityEngine;

/// <summary>
/// Builds the scene the plugin runs in and plays it one frame per user action. StartScene must come
/// first: it gives a local player the recipes with their items and translations, then adds
/// InventoryGui, whose Awake builds the panel. Click, Type and Press each feed input events to
/// Time.PlayFrame. Drawn and Rows read back the last OnGUI pass and the recipe list's rows.
/// </summary>
public static class Host
{
    // Prefab name, name key, translation.
    public static readonly string[][] Recipes =
    {
        new[] { "SwordIron", "$item_sword_iron", "Iron sword" },
        new[] { "SwordRackIron", "$piece_swordrack_iron", "Iron sword rack" },
        new[] { "SwordIronFire", "$item_sword_dyrnwyn", "Dyrnwyn" },
        new[] { "IronNails", "$item_ironnails", "Iron nails" },
        new[] { "AxeBronze", "$item_axe_bronze", "Bronze axe" },
        new[] { "BronzeNails", "$item_bronzenails", "Bronze nails" },
        new[] { "Bow", "$item_bow", "Crude bow" },
        new[] { "HelmetTrollLeather", "$item_helmet_trollleather", "Troll leather helmet" },
        new[] { "BombTNT", "$item_bomb_blast", "Blast bomb" },
    };

    public static InventoryGui StartScene()
    {
        Player player = new Player();
        player.m_currentStation = new GameObject("forge").AddComponent<CraftingStation>();
        foreach (string[] recipe in Recipes)
        {
            // Each key is stored without the leading $ because Localize strips it before lookup:
            // "$item_bow" is stored as "item_bow".
            Localization.instance.m_translations[recipe[1].Substring(1)] = recipe[2];
            ItemDrop item = new GameObject(recipe[0]).AddComponent<ItemDrop>();
            item.m_itemData.m_shared.m_name = recipe[1];
            player.m_knownRecipes.Add(new Recipe { m_item = item });
        }

        Player.m_localPlayer = player;
        // AddComponent runs Awake at once, so InventoryGui.instance exists on return. The local
        // player is already set because Show, called later, reads its recipes.
        return new GameObject("InventoryGui").AddComponent<InventoryGui>();
    }

    // What BepInEx's chainloader does with the plugin's assembly.
    public static void LoadPlugin()
    {
        new GameObject("BepInEx_Manager").AddComponent<SearchOnProductionPlugin>();
    }

    public static Rect Drawn(string kind)
    {
        // FindLast takes the latest control of that kind in the last pass. With none drawn it
        // gives the default tuple, an empty Rect at (0, 0).
        return GUI.Drawn.FindLast(drawn => drawn.kind == kind).rect;
    }

    public static void Click(string kind)
    {
        Click(Drawn(kind).center);
    }

    public static void Click(Vector2 point)
    {
        Time.PlayFrame(new Event { type = EventType.MouseDown, mousePosition = point });
    }

    public static void Type(string text)
    {
        foreach (char character in text)
        {
            // Each character is played in its own frame, with keyCode left at None.
            Time.PlayFrame(new Event { type = EventType.KeyDown, character = character });
        }
    }

    public static void Press(KeyCode key)
    {
        Time.PlayFrame(new Event { type = EventType.KeyDown, keyCode = key });
    }

    public static List<string> Rows()
    {
        List<string> rows = new List<string>();
        RectTransform recipeRoot = InventoryGui.instance.m_recipeListRoot;
        for (int childIndex = 0; childIndex < recipeRoot.childCount; childIndex++)
        {
            // The names are the translated item names that UpdateRecipeList gives its rows, in
            // recipe order.
            rows.Add(recipeRoot.GetChild(childIndex).name);
        }

        return rows;
    }
}
