/*
 * Checks how the search field holds and gives back keyboard focus, as seen through
 * Chat.instance.HasFocus. After Enter, focus lasts one more frame and drops on the next, and
 * typing then leaves the field alone. A click outside drops focus the same way, Escape is consumed
 * in OnGUI, and clicking the field takes focus again.
 */
using UnityEngine;
using Xunit;

public sealed class KeyboardTests
{
    [Fact]
    public void WhileTypingTheGameGetsNoKeysAndEnterReleasesThemAFrameLater()
    {
        Game.Open();
        Host.Click("Button");
        Host.Type("iron");
        Assert.True(Chat.instance.HasFocus());

        Event enter = new Event { type = EventType.KeyDown, keyCode = KeyCode.Return };
        Time.PlayFrame(enter);
        Assert.Equal(EventType.KeyDown, enter.type); // Update released the field before OnGUI saw the key.
        Assert.True(Chat.instance.HasFocus());
        // Focus drops on the second frame after Enter, not at once.
        Time.PlayFrame();
        Assert.True(Chat.instance.HasFocus());
        Time.PlayFrame();
        Assert.False(Chat.instance.HasFocus());
        // With focus gone, typing leaves the query as it was.
        Host.Type("x");
        Assert.Equal("iron", Game.FieldText());
    }

    [Fact]
    public void AClickOutsideReleasesTheFieldAndEscapeInOnGuiReleasesItAfterAClickBackIn()
    {
        Game.Open();
        Host.Click("Button");
        Host.Click(new Vector2(5f, 5f));
        Time.PlayFrame();
        Assert.True(Chat.instance.HasFocus());
        Time.PlayFrame();
        Assert.False(Chat.instance.HasFocus());

        Event escape = new Event { type = EventType.KeyDown, keyCode = KeyCode.Escape };
        // The click back in and the Escape arrive in one frame, so OnGUI handles the Escape and
        // marks it Used.
        Time.PlayFrame(new Event { type = EventType.MouseDown, mousePosition = Host.Drawn("TextField").center }, escape);
        Assert.Equal(EventType.Used, escape.type);
        Time.PlayFrame();
        Time.PlayFrame();
        Assert.False(Chat.instance.HasFocus());

        Host.Click("TextField");
        Time.PlayFrame();
        Time.PlayFrame();
        Assert.True(Chat.instance.HasFocus());
    }
}
