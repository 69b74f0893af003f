// Stand-in for Unity UI's Selectable and Button (UnityEngine.UI): the crafting panel's Craft and Upgrade tabs.
namespace UnityEngine.UI
{
    public class Selectable : Behaviour
    {
    }

    public sealed class Button : Selectable
    {
    }
}
