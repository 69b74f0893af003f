using System.Reflection;
using Xunit;

public sealed class FilterTests
{
    [Fact]
    public void TypingFiltersTheCraftingList()
    {
        Game.Open();
        Host.Click("Button");
        Host.Type("bronze");
        Assert.Equal(new[] { "Bronze axe", "Bronze nails" }, Host.Rows());
    }

    /// <summary>
    /// Rows are joined with ", ", so an empty string means no row matched.
    /// </summary>
    [Theory]
    [InlineData("fire", "Dyrnwyn")] // the prefab name SwordIronFire split at CamelCase
    [InlineData("tn", "Blast bomb")] // the acronym in BombTNT kept whole
    [InlineData("crude", "Crude bow")] // the localized name
    [InlineData("trollle", "Troll leather helmet")] // the key $item_helmet_trollleather
    [InlineData("iron bronze", "")] // every word must match
    [InlineData("iron sword", "Iron sword")] // an exact name leaves out Iron sword rack and Dyrnwyn
    public void EveryQueryWordStartsAWordOfTheProductNames(string query, string expectedRows)
    {
        Game.Open();
        Host.Click("Button");
        Host.Type(query);
        Assert.Equal(expectedRows, string.Join(", ", Host.Rows()));
    }

    [Fact]
    public void ABlankQueryOrNoStationLeavesTheListWhole()
    {
        InventoryGui gui = Game.Open();
        Host.Click("Button");
        // A whitespace-only query counts as blank.
        Host.Type("  ");
        Assert.Equal(Host.Recipes.Length, Host.Rows().Count);

        Host.Type("bronze");
        Player.m_localPlayer.m_currentStation = null;
        // The station is cleared with the query still bronze, so the private UpdateCraftingPanel
        // is called by reflection to rebuild.
        typeof(InventoryGui).GetMethod("UpdateCraftingPanel", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(gui, new object[] { false });
        Assert.Equal(Host.Recipes.Length, Host.Rows().Count);
    }
}
