/*
 * Passes badge updates through two static events, one carrying a new count for a shell template
 * and one asking its count to go down; nothing is stored, so an update raised with no subscriber
 * is lost.
 */
using TalsaVan.Mobile.App.Models;

namespace TalsaVan.Mobile.App.Utils
{
    public class BadgeValueChangedEventArgs
    {
        public ShellTemplate Template { get; set; }

        public int Value { get; set; }
    }

    public static class BadgeManager
    {
        public static EventHandler<BadgeValueChangedEventArgs> BadgeValueChanged;

        public static EventHandler<BadgeValueChangedEventArgs> BadgeValueDecrease;

        public static void ChangeValue(ShellTemplate template, int value)
        {
            var args = new BadgeValueChangedEventArgs { Template = template, Value = value };
            BadgeValueChanged?.Invoke(null, args);
        }

        /// <summary>
        /// Value keeps its default of 0 here, so BadgeValueDecrease handlers should read only
        /// Template.
        /// </summary>
        public static void DecreaseValue(ShellTemplate template)
        {
            var args = new BadgeValueChangedEventArgs { Template = template };
            BadgeValueDecrease?.Invoke(null, args);
        }
    }
}
