/*
 * Adds an extension method that points one direction of a UI Selectable's navigation at another
 * object's Selectable.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LorroRa
{
    public static class SelectableExtensions
    {
        /// <summary>
        /// Points the selectable's explicit navigation in the given direction at the target's Selectable.
        /// </summary>
        public static void UpdateNavigation(this Selectable selectable, GameObject target, NavigationDirection direction)
        {
            // A null target, or one without a Selectable, clears that direction.
            Selectable targetSelectable = target != null ? target.GetComponent<Selectable>() : null;

            // Navigation is a struct, so it is edited as a copy and assigned back at the end.
            // Forcing Explicit mode is what makes the select-on fields take effect.
            Navigation navigation = selectable.navigation;
            navigation.mode = Navigation.Mode.Explicit;

            switch (direction)
            {
                case NavigationDirection.Left:
                    navigation.selectOnLeft = targetSelectable;
                    break;
                case NavigationDirection.Up:
                    navigation.selectOnUp = targetSelectable;
                    break;
                case NavigationDirection.Right:
                    navigation.selectOnRight = targetSelectable;
                    break;
                case NavigationDirection.Down:
                    navigation.selectOnDown = targetSelectable;
                    break;
            }

            selectable.navigation = navigation;
        }
    }
}
