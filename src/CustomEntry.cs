/*
 * Defines an Entry subclass that adds nothing beyond an empty constructor.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Platform;

namespace RENVIREL
{
    public class CustomEntry : Entry
    {
        public CustomEntry()
        {
        }
    }
}
