<%@ Page Title="Alunos" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="GridView_Zallanor._Default" %>
<asp:Content ID="BodyContent" ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" />
    <asp:UpdatePanel ID="UpdatePanel1" runat="server">
        <ContentTemplate>
            <asp:GridView ID="gdvAlunos" runat="server" AutoGenerateColumns="False" ShowFooter="True" DataKeyNames="alunoid,cursoid"
                OnRowCommand="GridView1_RowCommand" OnRowDataBound="GridView1_RowDataBound" OnRowCancelingEdit="GridView1_RowCancelingEdit"
                OnRowDeleting="GridView1_RowDeleting" OnRowEditing="GridView1_RowEditing" OnRowUpdating="GridView1_RowUpdating">
                <Columns>
                    <asp:BoundField DataField="alunoid" HeaderText="Código" ReadOnly="True" />
                    <asp:TemplateField HeaderText="Nome">
                        <ItemTemplate><%# Eval("nome") %></ItemTemplate>
                        <EditItemTemplate><asp:TextBox ID="txtNome" runat="server" Text='<%# Eval("nome") %>' /></EditItemTemplate>
                        <FooterTemplate><asp:TextBox ID="txtNovoNome" runat="server" /></FooterTemplate>
                    </asp:TemplateField>
                    <asp:TemplateField HeaderText="E-mail">
                        <ItemTemplate><%# Eval("email") %></ItemTemplate>
                        <EditItemTemplate><asp:TextBox ID="txtEmail" runat="server" Text='<%# Eval("email") %>' /></EditItemTemplate>
                        <FooterTemplate><asp:TextBox ID="txtNovoEMail" runat="server" /></FooterTemplate>
                    </asp:TemplateField>
                    <asp:TemplateField HeaderText="Sexo">
                        <ItemTemplate><%# Eval("sexo") %></ItemTemplate>
                        <EditItemTemplate>
                            <asp:DropDownList ID="cmbSexo" runat="server" SelectedValue='<%# Eval("sexo") %>'>
                                <asp:ListItem>M</asp:ListItem>
                                <asp:ListItem>F</asp:ListItem>
                            </asp:DropDownList>
                        </EditItemTemplate>
                        <FooterTemplate>
                            <asp:DropDownList ID="cmbNovoSexo" runat="server">
                                <asp:ListItem>M</asp:ListItem>
                                <asp:ListItem>F</asp:ListItem>
                            </asp:DropDownList>
                        </FooterTemplate>
                    </asp:TemplateField>
                    <asp:TemplateField HeaderText="Curso">
                        <ItemTemplate><%# Eval("cursoid") %></ItemTemplate>
                        <EditItemTemplate><asp:DropDownList ID="cmbCurso" runat="server" DataTextField="cursoid" DataValueField="cursoid" /></EditItemTemplate>
                        <FooterTemplate><asp:DropDownList ID="cmbNovoCurso" runat="server" DataTextField="cursoid" DataValueField="cursoid" /></FooterTemplate>
                    </asp:TemplateField>
                    <asp:TemplateField>
                        <ItemTemplate>
                            <asp:LinkButton ID="lnkEditar" runat="server" CommandName="Edit" Text="Editar" />
                            <asp:LinkButton ID="lnkExcluir" runat="server" CommandName="Delete" Text="Excluir" />
                        </ItemTemplate>
                        <EditItemTemplate>
                            <asp:LinkButton ID="lnkAtualizar" runat="server" CommandName="Update" Text="Atualizar" />
                            <asp:LinkButton ID="lnkCancelar" runat="server" CommandName="Cancel" Text="Cancelar" />
                        </EditItemTemplate>
                        <FooterTemplate><asp:Button ID="btnNovo" runat="server" CommandName="Novo" Text="Novo" /></FooterTemplate>
                    </asp:TemplateField>
                </Columns>
            </asp:GridView>
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
