/*
 * Android list callbacks: one for a group's expanded state by position, one for an item by group
 * and child position with the ImageButton involved.
 */
using Android.Widget;

namespace Tornelio.Data
{
    public delegate void ShoppingListGroupEvent(int groupPosition, bool expanded);
    public delegate void ShoppingListItemEvent(int groupPosition, int childPosition, ImageButton button);
}
