// Stand-in for Valheim's own classes that the plugin uses: InventoryGui (its crafting panel, tabs and recipe
// list), Player, CraftingStation, Recipe, ItemDrop, Localization and Chat. One fixed plain layout, no game.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

public sealed class InventoryGui : MonoBehaviour
{
    private const float RowSpacing = 32f;

    public static InventoryGui instance;

    public RectTransform m_crafting;
    public Button m_tabCraft;
    public Button m_tabUpgrade;
    public RectTransform m_recipeListRoot;

    private bool _visible;

    public static bool IsVisible() => instance != null && instance._visible;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Show()
    {
        _visible = true;
        UpdateCraftingPanel(true);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Hide()
    {
        _visible = false;
    }

    // The game's prefab, built under a screen-space overlay canvas: a crafting panel with its tab row on top.
    private void Awake()
    {
        instance = this;
        GameObject canvas = new GameObject("Canvas", typeof(RectTransform));
        canvas.AddComponent<Canvas>();
        RectTransform canvasRect = (RectTransform)canvas.transform;
        canvasRect.anchoredPosition = new Vector2(0f, Screen.height);
        canvasRect.sizeDelta = new Vector2(1920f, Screen.height);
        m_crafting = AddRect("Crafting", canvasRect, new Vector2(40f, -120f), new Vector2(560f, 700f));
        m_tabCraft = AddRect("TabCraft", m_crafting, new Vector2(10f, -10f), new Vector2(100f, 30f)).gameObject.AddComponent<Button>();
        m_tabUpgrade = AddRect("TabUpgrade", m_crafting, new Vector2(115f, -10f), new Vector2(100f, 30f)).gameObject.AddComponent<Button>();
        m_recipeListRoot = AddRect("RecipeList", m_crafting, new Vector2(10f, -80f), new Vector2(300f, 0f));
    }

    private static RectTransform AddRect(string name, Transform parent, Vector2 position, Vector2 size)
    {
        RectTransform rect = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
        rect.SetParent(parent);
        rect.anchoredPosition = position;
        rect.sizeDelta = size;
        return rect;
    }

    private void UpdateCraftingPanel(bool focusView)
    {
        // focusView is ignored and every known recipe is listed whatever the station; Valheim
        // lists only the recipes the current station serves.
        UpdateRecipeList(new List<Recipe>(Player.m_localPlayer.m_knownRecipes));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateRecipeList(List<Recipe> recipes)
    {
        while (m_recipeListRoot.childCount > 0)
        {
            m_recipeListRoot.GetChild(0).SetParent(null);
        }

        for (int recipeIndex = 0; recipeIndex < recipes.Count; recipeIndex++)
        {
            string rowName = Localization.instance.Localize(recipes[recipeIndex].m_item.m_itemData.m_shared.m_name);
            // Each row is a bare rect named by the translated item name, 32 apart and 30 high;
            // Valheim instantiates its recipe element prefab instead.
            AddRect(rowName, m_recipeListRoot, new Vector2(0f, -recipeIndex * RowSpacing), new Vector2(300f, RowSpacing - 2f));
        }

        m_recipeListRoot.sizeDelta = new Vector2(m_recipeListRoot.sizeDelta.x, recipes.Count * RowSpacing);
    }
}

public sealed class Player
{
    public static Player m_localPlayer;

    public readonly List<Recipe> m_knownRecipes = new List<Recipe>();
    public CraftingStation m_currentStation;

    public CraftingStation GetCurrentCraftingStation() => m_currentStation;
}

public sealed class CraftingStation : MonoBehaviour
{
}

public sealed class Recipe
{
    public ItemDrop m_item;
}

// Its name is its GameObject's: the prefab name, such as "SwordIron".
public sealed class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new ItemData();

    public sealed class ItemData
    {
        public SharedData m_shared = new SharedData();

        public sealed class SharedData
        {
            public string m_name;
        }
    }
}

public sealed class Localization
{
    public static readonly Localization instance = new Localization();

    public readonly Dictionary<string, string> m_translations = new Dictionary<string, string>();

    public string Localize(string text)
    {
        return text.StartsWith("$") && m_translations.TryGetValue(text.Substring(1), out string translation) ? translation : text;
    }
}

// The game's chat is never open here: only the plugin's postfix makes HasFocus true.
public sealed class Chat
{
    public static readonly Chat instance = new Chat();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool HasFocus()
    {
        return false;
    }
}
