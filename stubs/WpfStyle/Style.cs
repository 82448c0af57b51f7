// Stand-in for the WpfStyle library (styles, images and custom cursors), which nothing serves or
// defines here: only the custom cursors the project uses. The real brush cursor is an image
// resource that is not in the first commit; this stand-in hands the standard cross cursor.
namespace WpfStyle
{
    public static class Style
    {
        public static class CustomCursors
        {
            public static System.Windows.Forms.Cursor brushCursor;

            public static void Init()
            {
                if (brushCursor == null) brushCursor = System.Windows.Forms.Cursors.Cross;
            }
        }
    }
}
