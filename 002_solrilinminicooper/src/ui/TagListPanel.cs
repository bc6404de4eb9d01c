using System.Windows.Forms;

namespace solrilin.minicooper.ui
{
    /// <summary>
    /// The scrolling panel that holds one TagField row per tag.
    /// </summary>
    public class TagListPanel : Panel
    {
    }
}
