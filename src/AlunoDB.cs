#region

using System.Configuration;
using System.Data;
using System.Data.SqlClient;

#endregion

namespace GridView_Zallanor
{
    /// <summary>
    /// Summary description for AlunoDB.
    /// </summary>
    public class AlunoDB
    {
        // Criando uma variável para a string de conexão (importando a string de conexão do Web.config)
        private string cnstr = GetConnectionString("");

        #region Métodos

        // Método para adicionar um novo registro ao banco de dados
        public void Inserir(string nome, string email, string sexo, int cursoid)
        {
            // Testa se dados foram informados somente para inserir o registro
            if ((nome != (string.Empty)) && (email != (string.Empty)) && (sexo != (string.Empty)))
            {
                // Cria uma variável para guardar a instrução de SQL
                string insertSql = "Insert Into Alunos (nome, email, sexo, cursoid) " +
                                   "Values (@nome , @email, @sexo, @cursoid)";
                // Cria uma instancia de objeto SqlConnection chamada cnn e atribui o valor da sua string
                SqlConnection cnn = new SqlConnection(cnstr);
                try
                {
                    // Abre a conexão com o banco de dados
                    cnn.Open();
                    // Cria um objeto do tipo SqlCommand passando para ele o SQL e a conexão com o banco de dados
                    SqlCommand cmd = new SqlCommand(insertSql, cnn);
                    // The ?? fallback never applies here, because the guard above already compared
                    // these values to an empty string. A null still passes that guard, though, since
                    // null is not equal to string.Empty.
                    cmd.Parameters.AddWithValue("@nome", nome ?? string.Empty);
                    cmd.Parameters.AddWithValue("@email", email ?? string.Empty);
                    cmd.Parameters.AddWithValue("@sexo", sexo ?? string.Empty);
                    cmd.Parameters.AddWithValue("@cursoid", cursoid);
                    // Executa o SQL salvo na variável insertSql
                    cmd.ExecuteNonQuery();
                }
                finally
                {
                    // Fecha o banco de dados
                    cnn.Close();
                    cnn.Dispose();
                }
            }
        }

        // Método para retornar os dados da tabela de alunos
        public DataTable SelecionarAlunos()
        {
            // Criando a instrução SQL
            string selectSql = "Select * From Alunos";
            // Criando o DataAdapter baseado no SQL anterior e na variável cnstr
            SqlDataAdapter adapter = new SqlDataAdapter(selectSql, cnstr);
            // Declara uma variável para receber os dados recuperados (um DataTabel)
            var res = new DataTable();
            // Preenche a variável local retornando o resultado do SQL
            adapter.Fill(res);
            // Retorna o resultado
            return res;
        }

        // Método para retornar os cursos existentes na tabela de alunos
        public DataTable SelecionarCursos()
        {
            // Criando a instrução SQL
            string selectSql = "Select Distinct cursoid From Alunos";
            // Criando o DataAdapter baseado no SQL anterior e na variável cnstr
            SqlDataAdapter adapter = new SqlDataAdapter(selectSql, cnstr);
            // Declara uma variável para receber os dados recuperados (um DataTabel)
            var res = new DataTable();
            // Preenche a variável local retornando o resultado do SQL
            adapter.Fill(res);
            // Retorna o resultado
            return res;
        }

        // Método para atualizar os dados do aluno no banco de dados
        public void Atualizar(int alunoid, string nome, string email, string sexo, int cursoid)
        {
            // Declara a variável que vai receber o SQL de atualização
            string updateSql = "UPDATE Alunos SET " +
                               "nome=@nome, email = @email, sexo=@sexo, cursoid = @cursoid Where alunoid =@alunoid";
            // Cria uma instancia de objeto SqlConnection chamada cnn e atribui o valor da sua string
            SqlConnection cnn = new SqlConnection(cnstr);
            try
            {
                // Abre a conexão com o banco de dados
                cnn.Open();
                // Cria um objeto do tipo SqlCommand passando para ele o SQL de atualização e a conexão com o banco de dados
                SqlCommand cmd = new SqlCommand(updateSql, cnn);
                // Parameters are created with AddWithValue, so their SQL types are inferred from the
                // .NET values, which means strings are sent as nvarchar.
                cmd.Parameters.AddWithValue("@nome", nome ?? string.Empty);
                cmd.Parameters.AddWithValue("@email", email ?? string.Empty);
                cmd.Parameters.AddWithValue("@sexo", sexo ?? string.Empty);
                cmd.Parameters.AddWithValue("@cursoid", cursoid);
                // When no row has this alunoid, the update touches zero rows and fails silently,
                // because the count from ExecuteNonQuery is ignored.
                cmd.Parameters.AddWithValue("@alunoid", alunoid);
                // Executa o SQL
                cmd.ExecuteNonQuery();
            }
            finally
            {
                // Fecha o banco de dados
                cnn.Close();
                cnn.Dispose();
            }
        }

        // Método para excluir um determinado aluno do banco de dados
        public void Deletar(int alunoid)
        {
            // Declara a variável que vai receber o SQL de deleção
            string deleteSql = "Delete Alunos Where alunoid=" + alunoid;
            // Cria uma instancia de objeto SqlConnection chamada cnn e atribui o valor da sua string
            SqlConnection cnn = new SqlConnection(cnstr);
            try
            {
                // Abre a conexão com o banco de dados
                cnn.Open();
                // Cria um objeto do tipo SqlCommand passando para ele o SQL de deleção e a conexão com o banco de dados
                SqlCommand cmd = new SqlCommand(deleteSql, cnn);
                // Executa o SQL
                cmd.ExecuteNonQuery();
            }
            finally
            {
                // Fecha o banco de dados
                cnn.Close();
                // The connection is released after the single DELETE; alunoid is an int, so the
                // concatenated SQL only ever contains digits and a possible minus sign.
                cnn.Dispose();
            }
        }

        #endregion

        #region Métodos Estáticos

        // Método para recuperar a string de conexão contida no arquivo Web.config
        public static string GetConnectionString(string str)
        {
            // An empty or null name selects the default connection string
            // "connectionStringEscola". An unknown name makes the indexer return null, and reading
            // ConnectionString from it throws.
            string connStr = string.Empty;
            if (!string.IsNullOrEmpty(str))
            {
                connStr = ConfigurationManager.ConnectionStrings[str].ConnectionString;
            }
            else
            {
                connStr = ConfigurationManager.ConnectionStrings["connectionStringEscola"].ConnectionString;
            }
            return connStr;
        }

        #endregion
    }
}
