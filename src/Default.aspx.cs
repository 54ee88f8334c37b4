#region

using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;

#endregion

namespace GridView_Zallanor
{
    /// <summary>
    /// Summary description for _Default.
    /// </summary>
    public partial class _Default : Page
    {
        private AlunoDB aluno = new AlunoDB();

        #region Construtor

        #endregion

        #region Preencher Grid de Alunos

        /// <summary>
        /// Binds gdvAlunos to every row of Alunos. When the table is empty, a blank row is bound so
        /// the grid still renders its columns and footer, and that row is then turned into a single
        /// "not found" cell.
        /// </summary>
        private void preencherGridAlunos()
        {
            DataTable dtResultado = aluno.SelecionarAlunos();

            if (dtResultado.Rows.Count > 0)
            {
                gdvAlunos.DataSource = dtResultado;
                gdvAlunos.DataBind();
            }
            else
            {
                // A GridView with no data rows renders no footer, so without this placeholder row
                // the footer insert row would disappear once the table is empty.
                dtResultado.Rows.Add(dtResultado.NewRow());
                gdvAlunos.DataSource = dtResultado;
                gdvAlunos.DataBind();
                // The cell count has to be read before the cells are cleared, so the message cell
                // can span the full width, e.g. 6 columns gives ColumnSpan 6.
                int TotalCelulas = gdvAlunos.Rows[0].Cells.Count;
                gdvAlunos.Rows[0].Cells.Clear();
                gdvAlunos.Rows[0].Cells.Add(new TableCell());
                gdvAlunos.Rows[0].Cells[0].ColumnSpan = TotalCelulas;
                gdvAlunos.Rows[0].Cells[0].Text = "Registro não encontrado !";
            }
        }

        #endregion

        #region Eventos da GridView Alunos

        #region Page_Load

        /// <summary>
        /// Only the first request loads the grid. On postbacks the grid comes back from view state,
        /// and every handler rebinds it itself after changing data or EditIndex.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack) preencherGridAlunos();
        }

        #endregion

        #region Eventos do GridView

        #region RowCommand

        /// <summary>
        /// Only the "Novo" command is handled here. The values come from the footer controls, and
        /// course ids are parsed with Convert.ToInt32, so a non-numeric SelectedValue throws a
        /// FormatException.
        /// </summary>
        protected void GridView1_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            // Testa se a execução de comando é para inserção da linha nova
            if (e.CommandName.Equals("Novo"))
            {
                // Seleciona as caixas de texto e combobox da linha nova
                var txtNovoNome = (TextBox) gdvAlunos.FooterRow.FindControl("txtNovoNome");
                // FindControl returns null when the footer template has no control with this ID,
                // and the property access below would then throw.
                var txtNovoEMail = (TextBox) gdvAlunos.FooterRow.FindControl("txtNovoEMail");
                var cmbNovoSexo = (DropDownList) gdvAlunos.FooterRow.FindControl("cmbNovoSexo");
                var cmbNovoCurso = (DropDownList) gdvAlunos.FooterRow.FindControl("cmbNovoCurso");
                // Chama o método que realiza a inserção efetiva no BD, passando para ele os dados capturados
                aluno.Inserir(txtNovoNome.Text, txtNovoEMail.Text, cmbNovoSexo.SelectedValue,
                              Convert.ToInt32(cmbNovoCurso.SelectedValue));
                // Atualiza a grid com os novos dados
                preencherGridAlunos();
            }
        }

        #endregion

        #region RowDataBound

        /// <summary>
        /// Fills the course lists as each row is bound. A data row only has cmbCurso while it is in
        /// edit mode, which is why the null check is needed, and the footer always has
        /// cmbNovoCurso.
        /// </summary>
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // Seleciona a combobox da linha que está recebendo o evento OnRowDataBound
                var cmbCurso = (DropDownList) e.Row.FindControl("cmbCurso");
                if (cmbCurso != null)
                {
                    // Preenche a combobox com todos os cursos existentes na tabela Alunos do
                    // banco de dados
                    cmbCurso.DataSource = aluno.SelecionarCursos();
                    // DataBind has to run before SelectedValue is set, because a value that is not
                    // among the bound items makes the list throw.
                    cmbCurso.DataBind();
                    // Deixa selecionado o item da combobox equivalente ao que estava selecionado para
                    // a linha que está recebendo o evento OnRowDataBound. Para isso é necessário
                    // pesquisar na segunda posição do vetor dataKeys para encontrar o cursoid equivalente
                    cmbCurso.SelectedValue = gdvAlunos.DataKeys[e.Row.RowIndex].Values[1].ToString();
                }
            }

            // Se a linha estiver recebendo este evento no FooterRow
            if (e.Row.RowType == DataControlRowType.Footer)
            {
                // Seleciona a combobox da linha de cadastro de novo aluno (FooterRow)
                var cmbCurso = (DropDownList) e.Row.FindControl("cmbNovoCurso");
                // Preenche a combobox com todos os cursos existentes na tabela Alunos do banco de dados
                cmbCurso.DataSource = aluno.SelecionarCursos();
                // This list is built from the cursoid values already stored in Alunos, so a course
                // with no students yet cannot be chosen here; while Alunos is empty, course 1 is
                // offered so that the first student can be added.
                cmbCurso.DataBind();
                if (cmbCurso.Items.Count == 0) cmbCurso.Items.Add("1");
            }
        }

        #endregion

        #region RowCancelingEdit

        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            // Sai do modo de edição e retorna ao normal
            gdvAlunos.EditIndex = -1;
            // Atualiza a grid
            preencherGridAlunos();
        }

        #endregion

        #region RowDeleting

        /// <summary>
        /// Values[0] is taken as alunoid, which means DataKeyNames must list it first.
        /// </summary>
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // Chama o método que realiza a deleção efetiva no banco de dados passando como
            // parâmetro o número do AlunoID para localização
            aluno.Deletar(Convert.ToInt32(gdvAlunos.DataKeys[e.RowIndex].Values[0].ToString()));
            // Atualiza a grid
            preencherGridAlunos();
        }

        #endregion

        #region RowEditing

        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            // Muda a GridView para o modo de edição
            gdvAlunos.EditIndex = e.NewEditIndex;
            // Atualiza a Grid
            preencherGridAlunos();
        }

        #endregion

        #region RowUpdating

        /// <summary>
        /// The controls are read from the row at e.RowIndex before the rebind, because the rebind
        /// recreates the rows and discards the edited values.
        /// </summary>
        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            // Seleciona as caixas de texto e combobox da linha selecionada para edição
            var txtNome = (TextBox) gdvAlunos.Rows[e.RowIndex].FindControl("txtNome");
            var txtEmail = (TextBox) gdvAlunos.Rows[e.RowIndex].FindControl("txtEmail");
            var cmbSexo = (DropDownList) gdvAlunos.Rows[e.RowIndex].FindControl("cmbSexo");
            var cmbCurso = (DropDownList) gdvAlunos.Rows[e.RowIndex].FindControl("cmbCurso");
            // Chama o método que realiza a atualizaçãoo efetiva no banco de dados passando como
            // parâmetros o ID do aluno a ser atualizado e os respectivos dados vindos dos campos
            aluno.Atualizar(Convert.ToInt32(gdvAlunos.DataKeys[e.RowIndex].Values[0].ToString()), txtNome.Text,
                            txtEmail.Text, cmbSexo.SelectedValue, Convert.ToInt32(cmbCurso.SelectedValue));
            // Muda para o modo de edição desativado no GridView
            gdvAlunos.EditIndex = -1;
            // Atualiza a GridView
            preencherGridAlunos();
        }

        #endregion

        #endregion

        #endregion
    }
}
