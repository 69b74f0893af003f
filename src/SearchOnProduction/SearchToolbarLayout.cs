/*
 * Shifts the crafting recipe rows down by 30 units and makes the list root taller by the same
 * amount while the search toolbar uses its fallback row, and reverses both when it does not. A set
 * of shifted InventoryGui instances makes calls idempotent. The layout changes only when an
 * instance enters or leaves the set, so repeated calls from Draw and the patches never stack
 * shifts.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NORRONEX.SearchOnProduction
{
    internal static class SearchToolbarLayout
    {
        private static readonly HashSet<InventoryGui> ExpandedInventories = new HashSet<InventoryGui>();
        private const float ToolbarHeight = 30f;

        internal static void SetFallback(InventoryGui gui, bool useFallback)
        {
            if (gui == null || gui.m_recipeListRoot == null)
            {
                return;
            }

            if (useFallback)
            {
                // Add returns false when the instance is already shifted, so the shift is never
                // applied twice.
                if (!ExpandedInventories.Add(gui))
                {
                    return;
                }
            }
            else if (!ExpandedInventories.Remove(gui))
            {
                return;
            }

            RectTransform recipeRoot = gui.m_recipeListRoot;

            // Move every existing row instead of the whole scroll viewport.
            for (int childIndex = 0; childIndex < recipeRoot.childCount; childIndex++)
            {
                // Only rows that exist right now are moved, which is why the UpdateRecipeList
                // patches remove the shift before the game's list update and apply it again
                // afterwards.
                RectTransform rowTransform = recipeRoot.GetChild(childIndex) as RectTransform;
                if (rowTransform != null)
                {
                    rowTransform.anchoredPosition += new Vector2(0f, useFallback ? -ToolbarHeight : ToolbarHeight);
                }
            }

            Vector2 rootSize = recipeRoot.sizeDelta;
            float heightChange = useFallback ? ToolbarHeight : -ToolbarHeight;
            // The root grows by the same 30 units the rows moved down, so the last row stays
            // inside the content area.
            recipeRoot.sizeDelta = new Vector2(rootSize.x, rootSize.y + heightChange);
        }
    }
}
