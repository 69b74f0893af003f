/*
 * Checks the search toolbar as the player sees it: the plugin's load message, and the button's
 * place right of the Upgrade tab and within its height. It also checks that the button toggles a
 * field with a × label and that closing it clears the filter. Nothing is drawn without a station
 * or with the panel inactive, and Show and Hide reset the query and focus.
 */
using UnityEngine;
using Xunit;

public sealed class ToolbarTests
{
    [Fact]
    public void LoadsAndDrawsTheSearchButtonRightOfTheTabs()
    {
        InventoryGui gui = Game.Open();

        Assert.Contains("[Info   :Search On Production] Search On Production 0.2.0 loaded.", Game.LoadLog);
        Vector3[] tabCorners = new Vector3[4];
        ((RectTransform)gui.m_tabUpgrade.transform).GetWorldCorners(tabCorners);
        Rect button = Host.Drawn("Button");
        Assert.True(button.xMin > tabCorners[2].x);
        // World corners run bottom-left, top-left, top-right, bottom-right with y growing upward,
        // while GUI y grows downward, so the tab's bottom and top are flipped by Screen.height.
        Assert.InRange(button.center.y, Screen.height - tabCorners[1].y, Screen.height - tabCorners[0].y);
    }

    [Fact]
    public void TheButtonOpensTheFieldAndTheCrossClosesAndClearsIt()
    {
        Game.Open();

        Host.Click("Button");
        Assert.True(Game.Drew("TextField"));
        Assert.Equal("×", GUI.Drawn.Find(drawn => drawn.kind == "Label").text);
        Host.Type("bronze");
        Host.Click("Button");
        Assert.False(Game.Drew("TextField"));
        // Closing restores every recipe row, and reopening shows an empty field.
        Assert.Equal(Host.Recipes.Length, Host.Rows().Count);
        Host.Click("Button");
        Assert.Equal(string.Empty, Game.FieldText());
    }

    [Fact]
    public void NothingIsDrawnAwayFromAStationOrWithThePanelHidden()
    {
        Game.Open();
        Player.m_localPlayer.m_currentStation = null;
        Time.PlayFrame();
        Assert.Empty(GUI.Drawn);

        InventoryGui gui = Game.Open();
        gui.m_crafting.gameObject.SetActive(false);
        Time.PlayFrame();
        Assert.Empty(GUI.Drawn);
    }

    [Fact]
    public void ShowAndHideClearTheQueryCloseTheFieldAndDropItsFocus()
    {
        InventoryGui gui = Game.Open();
        Host.Click("Button");
        Host.Type("bronze");
        gui.Show();
        Time.PlayFrame();
        Assert.Equal(Host.Recipes.Length, Host.Rows().Count);
        Assert.False(Game.Drew("TextField"));

        Host.Click("Button");
        Host.Type("bronze");
        gui.Hide();
        Assert.False(Chat.instance.HasFocus());
    }
}
