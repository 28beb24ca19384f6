<%@ Page Language="C#" AutoEventWireup="true" Inherits="PelmeTro.SPP.WebRegistration.frmRegSummary" MasterPageFile="~/Reg/Default.master" Title="Summary" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>Please check your details</h2>
    <asp:Panel ID="Panel1" runat="server">
        <table>
            <tr><td>First name:</td><td><asp:Label ID="lblFirstName" runat="server" /></td></tr>
            <tr><td>Surname:</td><td><asp:Label ID="lblSurname" runat="server" /></td></tr>
            <tr><td>E-mail:</td><td><asp:Label ID="lblEmail" runat="server" /></td></tr>
            <tr><td>Company name:</td><td><asp:Label ID="lblCoName" runat="server" /></td></tr>
            <tr><td>Postal address:</td><td><asp:Label ID="lblPostal" runat="server" /></td></tr>
            <tr><td>Password question:</td><td><asp:Label ID="lblQuestion" runat="server" /></td></tr>
            <tr><td>Answer:</td><td><asp:Label ID="lblAnswer" runat="server" /></td></tr>
            <tr><td>Site name:</td><td><asp:Label ID="lblSite" runat="server" /></td></tr>
            <tr><td>Font:</td><td><asp:Label ID="lblFont" runat="server" /></td></tr>
            <tr><td>Theme:</td><td><asp:Label ID="lblTheme" runat="server" /></td></tr>
            <tr><td>Windows Live ID:</td><td><asp:Label ID="lblID" runat="server" /></td></tr>
        </table>
    </asp:Panel>
    <asp:Button ID="Button1" runat="server" Text="Back" CausesValidation="false" />
    <asp:Button ID="Button2" runat="server" Text="Confirm" />
    <asp:Label ID="lblError" runat="server" CssClass="spp-Error" Visible="false" />
</asp:Content>
