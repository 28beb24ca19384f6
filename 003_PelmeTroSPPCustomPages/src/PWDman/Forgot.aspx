<%@ Page Language="C#" AutoEventWireup="true" Inherits="PelmeTro.SPP.CustomPages.PWDman.Forgot" MasterPageFile="~/PWDman/Site1.Master" Title="Forgot your password?" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <asp:PasswordRecovery ID="PasswordRecovery1" runat="server" UserNameLabelText="E-mail:">
        <MailDefinition From="spp@localhost" Subject="Your new password" />
    </asp:PasswordRecovery>
    <p><a href="Login.aspx">Back to sign in</a></p>
</asp:Content>
