/*
 * Sends each script registration either to the page's ScriptManager or, when the page has none, to
 * Page.ClientScript. The ScriptManager is looked up afresh on every call through
 * ScriptManager.GetCurrent, and nothing about it is kept. The control given to the constructor
 * supplies the type that keys each registration, so every member except the static grid check
 * reads that control's Page.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DrameTec.ImageZoom {
    /// <summary>
    /// Registers scripts through the page's ScriptManager when it has one, so that they reach the
    /// browser in an async postback, and through Page.ClientScript otherwise.
    /// </summary>
    internal class ScriptManagerHelper {
        private readonly Control _control;

        public ScriptManagerHelper(Control control) {
            _control = control;
        }

        /// <summary>
        /// Null when the page has no ScriptManager; every Register call below then falls back to
        /// Page.ClientScript.
        /// </summary>
        private ScriptManager Manager {
            get { return ScriptManager.GetCurrent(_control.Page); }
        }

        /// <summary>
        /// False whenever the page has no ScriptManager.
        /// </summary>
        public bool IsInAsyncPostBack {
            get { return Manager != null && Manager.IsInAsyncPostBack; }
        }

        public void RegisterClientScriptInclude(string key, string url) {
            if (Manager != null)
                ScriptManager.RegisterClientScriptInclude(_control, _control.GetType(), key, url);
            else
                _control.Page.ClientScript.RegisterClientScriptInclude(_control.GetType(), key, url);
        }

        public void RegisterStartupScript(string key, string script, bool addScriptTags) {
            if (Manager != null)
                ScriptManager.RegisterStartupScript(_control, _control.GetType(), key, script, addScriptTags);
            else
                _control.Page.ClientScript.RegisterStartupScript(_control.GetType(), key, script, addScriptTags);
        }

        /// <summary>
        /// Unlike the other two methods, this one registers against the control passed in and keys
        /// by that control's type. The ScriptManager test still uses the helper's own control's
        /// page.
        /// </summary>
        public void RegisterClientScriptBlock(Control control, string key, string script, bool addScriptTags) {
            if (Manager != null)
                ScriptManager.RegisterClientScriptBlock(control, control.GetType(), key, script, addScriptTags);
            else
                control.Page.ClientScript.RegisterClientScriptBlock(control.GetType(), key, script, addScriptTags);
        }

        /// <summary>
        /// True inside a GridView that sorts and pages by callback.
        /// </summary>
        public static bool IsInsideGridWithCallback(Control control) {
            // Walks up through every ancestor, not just the direct parent, and stops at the first
            // GridView that has callbacks on.
            for (Control parent = control.Parent; parent != null; parent = parent.Parent) {
                GridView grid = parent as GridView;
                if (grid != null && grid.EnableSortingAndPagingCallbacks)
                    return true;
            }
            return false;
        }
    }
}
