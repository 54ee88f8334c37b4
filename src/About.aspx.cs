#region

using System;
using System.Web.UI;

#endregion

namespace GridView_Zallanor
{
    /// <summary>
    /// Summary description for About.
    /// </summary>
    public partial class About : Page
    {
        /// <summary>
        /// No page-specific logic runs on load.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
