/*
 * Android entry handler that removes the native text box's underline and sets a custom text cursor
 * drawable once the platform view is attached.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Handlers;
using AndroidX.AppCompat.Widget;

namespace RENVIREL.Platforms.Android
{
    public class CustomEntryHandler : EntryHandler
    {
        public CustomEntryHandler() : base(Mapper)
        {
        }

        /// <summary>
        /// Chains to the base entry mapper and adds no mappings, so Entry properties map as they do
        /// for the default handler.
        /// </summary>
        public static new IPropertyMapper<Entry, CustomEntryHandler> Mapper =
            new PropertyMapper<Entry, CustomEntryHandler>(EntryHandler.Mapper)
            {

            };

        protected override void ConnectHandler(AppCompatEditText nativeView)
        {
            // The base setup runs first, so the background and cursor changes below are applied
            // after it.
            base.ConnectHandler(nativeView);

            nativeView.Background = null; // Remove the underline

            nativeView.SetTextCursorDrawable(Resource.Drawable.entry_cursor);
        }
    }
}
