/*
 * Loads as a BepInEx plugin, applies the Harmony patches below to the game's inventory GUI and
 * chat, and forwards Unity's per-frame Update and OnGUI callbacks to SearchOverlay. Opening or
 * hiding the inventory clears the search state and undoes any fallback row shift. Around each
 * recipe-list update, the shift is undone and the recipes are filtered before the game's code
 * runs, and the fallback decision from the latest draw is applied again afterwards. Chat focus is
 * reported as true while the search field holds keyboard focus.
 */
using System.Collections.Generic;
using System.Reflection;
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;

namespace NORRONEX.SearchOnProduction
{
    [BepInPlugin(PluginGuid, PluginName, PluginVersion)]
    public sealed class SearchOnProductionPlugin : BaseUnityPlugin
    {
        public const string PluginGuid = "sydabex.valheim.searchonproduction";
        public const string PluginName = "Search On Production";
        public const string PluginVersion = "0.2.0";

        private Harmony _harmony;

        internal static SearchOnProductionPlugin Instance { get; private set; }
        internal static ManualLogSource Log { get; private set; }

        private void Awake()
        {
            // Instance and Log are set before patching, because WarnRefreshFailure checks Instance
            // before it writes to Log.
            Instance = this;
            Log = Logger;
            _harmony = new Harmony(PluginGuid);
            // PatchAll applies every [HarmonyPatch] class in this assembly, which here means the
            // four patch classes below.
            _harmony.PatchAll(Assembly.GetExecutingAssembly());

            Logger.LogInfo($"{PluginName} {PluginVersion} loaded.");
        }

        private void Update()
        {
            // Polls Return, Enter and Escape through Input as well as through the IMGUI events in
            // Draw, so a release happens whichever path sees the key first.
            SearchOverlay.HandleKeyboardInput();
        }

        private void OnGUI()
        {
            SearchOverlay.Draw();
        }
    }

    [HarmonyPatch(typeof(InventoryGui), "Show")]
    internal static class InventoryGui_Show_SearchOnProduction_Patch
    {
        [HarmonyPrefix]
        [HarmonyPriority(Priority.First)]
        private static void Prefix(InventoryGui __instance)
        {
            SearchOverlay.Reset(__instance);
            // Removes the 30-unit row shift, if one is applied, before the game shows the panel;
            // the next draw or list update decides again whether the fallback row is needed.
            SearchToolbarLayout.SetFallback(__instance, false);
        }
    }

    [HarmonyPatch(typeof(InventoryGui), "Hide")]
    internal static class InventoryGui_Hide_SearchOnProduction_Patch
    {
        [HarmonyPrefix]
        [HarmonyPriority(Priority.First)]
        private static void Prefix(InventoryGui __instance)
        {
            SearchOverlay.Reset(__instance);
            // Leaves no shifted rows behind while the panel is hidden.
            SearchToolbarLayout.SetFallback(__instance, false);
        }
    }

    [HarmonyPatch(typeof(InventoryGui), "UpdateRecipeList")]
    internal static class InventoryGui_UpdateRecipeList_SearchOnProduction_Patch
    {
        [HarmonyPrefix]
        [HarmonyPriority(Priority.First)]
        private static void Prefix(InventoryGui __instance, ref List<Recipe> recipes)
        {
            // Takes the shift off the rows that exist now before the list update runs; the postfix
            // puts it back afterwards, so SetFallback moves the same rows in both directions.
            SearchToolbarLayout.SetFallback(__instance, false);
            SearchOverlay.FilterRecipes(ref recipes);
        }

        [HarmonyPostfix]
        [HarmonyPriority(Priority.Last)]
        private static void Postfix(InventoryGui __instance)
        {
            // Priority.Last runs this after other postfixes, using the decision made by the most
            // recent TryGetToolbarRects call.
            SearchToolbarLayout.SetFallback(__instance, SearchOverlay.UsesFallbackRow);
        }
    }

    [HarmonyPatch(typeof(Chat), "HasFocus")]
    internal static class Chat_HasFocus_SearchOnProduction_Patch
    {
        [HarmonyPostfix]
        private static void Postfix(ref bool __result)
        {
            // HasKeyboardFocus also covers the frame after a release, so chat focus keeps reading
            // true through that frame.
            if (SearchOverlay.HasKeyboardFocus)
            {
                __result = true;
            }
        }
    }
}
