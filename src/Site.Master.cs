/*
 * Code-behind for the site's master page, which adds no server-side behavior of its own.
 */
#region

using System;
using System.Web.UI;
using System.Web.UI.WebControls;

#endregion

namespace GridView_Zallanor
{
    /// <summary>
    /// Summary description for SiteMaster.
    /// </summary>
    public partial class SiteMaster : MasterPage
    {
        #region Methods

        /// <summary>
        /// Empty, so loading this master page runs no custom logic here.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
        }

        #endregion
    }
}
