/*
 * Checks that on a crafting panel 300 px wide the search toolbar takes its own row under the tabs
 * and moves the recipe list down by 30 px once, and that this survives a list rebuild but not Hide
 * or a wider panel.
 */
using UnityEngine;
using Xunit;

public sealed class FallbackTests
{
    private readonly InventoryGui _gui = Game.Open();
    private readonly float _rowY;
    private readonly float _rootHeight;

    // Opens the toolbar on a crafting panel narrowed to 300 px.
    public FallbackTests()
    {
        // Baselines are read before narrowing, so they describe the layout without the fallback.
        _rowY = FirstRowY();
        _rootHeight = _gui.m_recipeListRoot.sizeDelta.y;
        _gui.m_crafting.sizeDelta = new Vector2(300f, 700f);
        Time.PlayFrame();
        Host.Click("Button");
    }

    [Fact]
    public void OnANarrowPanelTheToolbarTakesARowUnderTheTabsAndTheListMovesDownOnce()
    {
        AssertMovedDown(true);
        Assert.Equal(45f, Host.Drawn("TextField").xMin); // the panel's left, plus its margin
        Assert.Equal(335f, Host.Drawn("Button").xMax); // the panel's right, less its margin
        Assert.True(Host.Drawn("Button").yMin > 160f); // under the tabs, whose bottom is at 160
    }

    [Fact]
    public void TheFallbackIsKeptAcrossARebuildAndUndoneByHideAndByAWidePanel()
    {
        // Retyping rebuilds the list; the offset must stay 30, not be added again.
        Host.Type(" ");
        AssertMovedDown(true);

        _gui.Hide();
        AssertMovedDown(false);

        _gui.Show();
        Time.PlayFrame();
        AssertMovedDown(true);
        _gui.m_crafting.sizeDelta = new Vector2(560f, 700f);
        Time.PlayFrame();
        AssertMovedDown(false);
    }

    private void AssertMovedDown(bool movedDown)
    {
        // Row y falls and root height grows by the same 30.
        float offset = movedDown ? 30f : 0f;
        Assert.Equal(_rowY - offset, FirstRowY());
        Assert.Equal(_rootHeight + offset, _gui.m_recipeListRoot.sizeDelta.y);
    }

    private float FirstRowY()
    {
        return ((RectTransform)_gui.m_recipeListRoot.GetChild(0)).anchoredPosition.y;
    }
}
