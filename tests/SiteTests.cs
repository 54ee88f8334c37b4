/*
 * Drives the web site end to end over HTTP and checks the HTML it returns. Site starts run.sh,
 * polls until Default.aspx answers, and on dispose signals the process it started; xUnit gives
 * each test class its own Site through IClassFixture. Tests read pages with Obter, then replay
 * browser postbacks with Postar, taking the __doPostBack target of a grid link from Link. Alunos
 * works on a different student in each test because its tests share one database, while SemAlunos
 * empties the grid first.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

#endregion

// Cada classe de testes tem o seu site (um banco novo), e uma classe roda depois da outra
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GridView_Zallanor.Tests
{
    /// <summary>
    /// Inicia o site com ./run.sh, espera que ele responda e no fim encerra o que ele iniciou.
    /// </summary>
    public sealed class Site : IDisposable
    {
        /// <summary>
        /// The path climbs four directories from the test output folder to reach run.sh; the
        /// process is bash, and Dispose later signals its Id.
        /// </summary>
        private readonly Process run = Process.Start("bash", Path.Combine(AppContext.BaseDirectory, "../../../../run.sh"));
        private readonly HttpClient http = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:8080/") };

        public Site()
        {
            // Retries once per second. The filter swallows HttpRequestException only while the
            // ten-minute deadline has not passed and bash is still running; after that the
            // exception escapes and the fixture fails.
            for (DateTime fim = DateTime.Now.AddMinutes(10); ; Thread.Sleep(1000))
            {
                try { Obter("Default.aspx"); return; }
                catch (HttpRequestException) when (DateTime.Now < fim && !run.HasExited) { }
            }
        }

        public string Obter(string url)
        {
            // Blocks on the async call; a non-success status makes GetStringAsync throw.
            return http.GetStringAsync(url).GetAwaiter().GetResult();
        }

        // Posta o formulário da página como o navegador: seus campos, os valores dados (pelo ID do
        // controle) e o alvo do __doPostBack
        public string Postar(string html, string alvo, params (string id, string valor)[] valores)
        {
            var campos = new Dictionary<string, string>();
            // Matches every input tag and every select found by its name attribute; Singleline
            // lets a select span lines up to its closing tag.
            foreach (Match m in Regex.Matches(html, "<input ([^>]*)>|<select name=\"([^\"]+)\".*?</select>", RegexOptions.Singleline))
            {
                string nome = m.Groups[2].Success ? m.Groups[2].Value : Regex.Match(m.Value, "name=\"([^\"]+)\"").Groups[1].Value;
                // For a select, the alternation yields the value of the last option marked
                // selected, or else the first option, as a browser would post; for an input, its
                // value attribute, or empty when absent.
                string valor = Regex.Match(m.Value, m.Groups[2].Success ? "(?:.*selected=\"selected\"|<option) value=\"([^\"]*)\"" : "value=\"([^\"]*)\"", RegexOptions.Singleline).Groups[1].Value;
                // Submit buttons are left out so that no button is posted unless the caller names
                // it; passing ("btnNovo", "Novo") adds the field ending in $btnNovo with value
                // Novo.
                if (!m.Value.Contains("type=\"submit\"")) campos[nome] = WebUtility.HtmlDecode(valor);
                // Given IDs match the end of the ASP.NET name, so "txtNome" matches any name
                // ending in $txtNome and overrides the scraped value.
                foreach (var (id, v) in valores.Where(v => nome.EndsWith("$" + v.id))) campos[nome] = v;
            }
            // An empty target leaves the event to the posted button, as in the Novo tests.
            campos["__EVENTTARGET"] = alvo;
            var resposta = http.PostAsync("Default.aspx", new FormUrlEncodedContent(campos)).GetAwaiter().GetResult();
            // A non-2xx response throws here instead of returning an error page.
            return resposta.EnsureSuccessStatusCode().Content.ReadAsStringAsync().GetAwaiter().GetResult();
        }

        // O alvo do link com o texto dado, na linha da grid que contém o texto dado
        public static string Link(string html, string linha, string link)
        {
            // Takes the first tr whose content contains linha without crossing a closing tr, so
            // the link comes from that row only; linha and link enter the pattern unescaped.
            string tr = Regex.Match(html, "<tr>((?!</tr>).)*" + linha + "((?!</tr>).)*</tr>", RegexOptions.Singleline).Value;
            // The apostrophes appear as &#39; in the rendered href; when nothing matches the
            // result is an empty string.
            return Regex.Match(tr, "__doPostBack\\(&#39;([^&]+)&#39;,&#39;&#39;\\)\">" + link + "<").Groups[1].Value;
        }

        public void Dispose()
        {
            // Sends SIGTERM to bash, then waits for it to exit.
            Process.Start("kill", "-TERM " + run.Id).WaitForExit();
            run.WaitForExit();
        }
    }

    /// <summary>
    /// Os trabalhos da página de alunos e do About, cada um em alunos diferentes do Escola.sql.
    /// </summary>
    public class Alunos : IClassFixture<Site>
    {
        private readonly Site site;

        public Alunos(Site site)
        {
            this.site = site;
        }

        private static int Linhas(string html)
        {
            // Each data row has one Excluir link, so the count is the number of student rows.
            return Regex.Matches(html, ">Excluir<").Count;
        }

        [Fact]
        public void HomeListaOsAlunosEOMenuLevaAoAbout()
        {
            string html = site.Obter("");
            Assert.Contains("<th scope=\"col\">Código</th>", html);
            Assert.Contains("<td>Ana Souza</td><td>ana@escola.br</td><td>F</td><td>1</td>", html);
            Assert.Contains("<td>Bruno Lima</td><td>bruno@escola.br</td><td>M</td><td>1</td>", html);
            Assert.Contains("href=\"About.aspx\"", html);
        }

        [Fact]
        public void AboutAbreNaMasterPage()
        {
            string html = site.Obter("About.aspx");
            Assert.Contains("<h2>Sobre</h2>", html);
            Assert.Contains("href=\"Default.aspx\"", html);
        }

        [Fact]
        public void NovoIncluiAlunoPeloRodape()
        {
            string html = site.Obter("");
            // An empty name must not add a row.
            string semNome = site.Postar(html, "", ("txtNovoNome", ""), ("txtNovoEMail", "sem@escola.br"), ("btnNovo", "Novo"));
            Assert.Equal(Linhas(html), Linhas(semNome));
            // Posts from the original page again, not from semNome; the code column is matched
            // with \d+ because the key is generated.
            string novo = site.Postar(html, "", ("txtNovoNome", "Fabio Reis"), ("txtNovoEMail", "fabio@escola.br"),
                                      ("cmbNovoSexo", "M"), ("cmbNovoCurso", "2"), ("btnNovo", "Novo"));
            Assert.Matches("<td>\\d+</td><td>Fabio Reis</td><td>fabio@escola.br</td><td>M</td><td>2</td>", novo);
            Assert.Equal(Linhas(html) + 1, Linhas(novo));
        }

        [Fact]
        public void EditarMostraOsValoresEAtualizarGrava()
        {
            string html = site.Obter("");
            string edicao = site.Postar(html, Site.Link(html, "Carla Dias", "Editar"));
            Assert.Matches("value=\"Carla Dias\" name=\"[^\"]*\\$txtNome\"", edicao);
            Assert.Matches("value=\"carla@escola.br\" name=\"[^\"]*\\$txtEmail\"", edicao);
            // Course 2 must be the selected option in the edit row's dropdown.
            Assert.Matches("\\$cmbCurso\"[^>]*>\\s*<option value=\"1\">1</option>\\s*<option selected=\"selected\" value=\"2\">", edicao);
            // Only name and course change; email and sex keep their scraped values, as the
            // assertion below expects.
            string atualizado = site.Postar(edicao, Site.Link(edicao, "Carla Dias", "Atualizar"), ("txtNome", "Carla Nunes"), ("cmbCurso", "1"));
            Assert.Contains("<td>Carla Nunes</td><td>carla@escola.br</td><td>F</td><td>1</td>", atualizado);
            // No txtNome field left means the row has left edit mode.
            Assert.DoesNotContain("$txtNome", atualizado);
        }

        [Fact]
        public void CancelarSaiDaEdicaoSemMudar()
        {
            string html = site.Obter("");
            string edicao = site.Postar(html, Site.Link(html, "Daniel Rocha", "Editar"));
            // The typed name is sent, but Cancelar must discard it.
            string cancelado = site.Postar(edicao, Site.Link(edicao, "Daniel Rocha", "Cancelar"), ("txtNome", "Outro Nome"));
            Assert.Contains("<td>Daniel Rocha</td><td>daniel@escola.br</td><td>M</td><td>2</td>", cancelado);
            Assert.DoesNotContain("$txtNome", cancelado);
        }

        [Fact]
        public void ExcluirRemoveSoALinha()
        {
            string html = site.Obter("");
            string depois = site.Postar(html, Site.Link(html, "Elisa Melo", "Excluir"));
            Assert.DoesNotContain("Elisa Melo", depois);
            Assert.Equal(Linhas(html) - 1, Linhas(depois));
        }
    }

    /// <summary>
    /// Num site novo, exclui todos os alunos: a grid mostra a mensagem em toda a linha e ainda o rodapé,
    /// que inclui o primeiro aluno.
    /// </summary>
    public class SemAlunos : IClassFixture<Site>
    {
        private readonly Site site;

        public SemAlunos(Site site)
        {
            this.site = site;
        }

        [Fact]
        public void GridVaziaMostraRegistroNaoEncontrado()
        {
            string html = site.Obter("");
            // Deletes the first row per postback, bounded to 20 rounds so that a delete that fails
            // cannot loop forever.
            for (int i = 0; i < 20 && html.Contains(">Excluir<"); i++)
                html = site.Postar(html, Regex.Match(html, "__doPostBack\\(&#39;([^&]+)&#39;,&#39;&#39;\\)\">Excluir<").Groups[1].Value);
            Assert.Contains("<td colspan=\"6\">Registro não encontrado !</td>", html);
            Assert.Contains("$txtNovoNome\"", html);
            // Sex and course are not given, so Postar sends each dropdown's selected or first
            // option, and the new row is expected to show M and 1.
            string primeiro = site.Postar(html, "", ("txtNovoNome", "Gabriel Alves"), ("txtNovoEMail", "gabriel@escola.br"), ("btnNovo", "Novo"));
            Assert.Matches("<td>\\d+</td><td>Gabriel Alves</td><td>gabriel@escola.br</td><td>M</td><td>1</td>", primeiro);
        }
    }
}
