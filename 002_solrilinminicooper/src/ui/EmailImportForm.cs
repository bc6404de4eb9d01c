using System.Windows.Forms;

namespace solrilin.minicooper.ui
{
    /// <summary>
    /// Screen for importing a configuration from e-mail; ImportConfigForm only holds a field of it.
    /// </summary>
    public class EmailImportForm : Form
    {
    }
}
