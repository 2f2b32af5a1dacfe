using System.Drawing;

namespace Jalvanor.JalvaNor.Framework.ToolBox.Properties
{
    /// <summary>
    /// Resources embedded in the ToolBox assembly.
    /// </summary>
    internal class Resource
    {
        /// <summary>
        /// Icon of the InputContainer dialog (a blank placeholder).
        /// </summary>
        internal static Icon InputDialog
        {
            get { return new Icon(typeof(Resource).Assembly.GetManifestResourceStream("Jalvanor.JalvaNor.Framework.ToolBox.Properties.InputDialog.ico")); }
        }
    }
}
