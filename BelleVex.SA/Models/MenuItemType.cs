/*
 * Two menu item kinds: Browse and About.
 */
namespace BelleVex.SA.Models
{
    public enum MenuItemType
    {
        Browse,
        About
    }
}
