/*
 * The program's dialogs. Globals keeps one of each and opens or closes it, so each is a plain
 * Form.
 */
using System.Windows.Forms;

namespace PinFlux.Forms
{
    /// <summary>
    /// Shown modally by Globals.ShowWait while a long task runs, and closed by Globals.HideWait.
    /// </summary>
    public class wait : Form
    {
    }

    public class ManageBoard : Form
    {
    }

    public class LogIn : Form
    {
    }

    public class PinterestAppDetails : Form
    {
    }
}

namespace PinFlux
{
    /// <summary>
    /// The proxy settings dialog. It sits in namespace PinFlux so that Globals.Proxy names this
    /// form, not the Proxy namespace.
    /// </summary>
    public class Proxy : Form
    {
    }
}
