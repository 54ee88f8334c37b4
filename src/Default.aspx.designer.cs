namespace GridView_Zallanor
{
    public partial class _Default
    {
        protected global::System.Web.UI.ScriptManager ScriptManager1;

        protected global::System.Web.UI.UpdatePanel UpdatePanel1;

        protected global::System.Web.UI.WebControls.GridView gdvAlunos;
    }
}
