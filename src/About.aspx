<%@ Page Title="About" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="About.aspx.cs" Inherits="GridView_Zallanor.About" %>
<asp:Content ID="BodyContent" ContentPlaceHolderID="MainContent" runat="server">
    <h2>Sobre</h2>
    <p>Cadastro dos alunos da escola: listar, incluir, editar e excluir alunos numa GridView.</p>
</asp:Content>
