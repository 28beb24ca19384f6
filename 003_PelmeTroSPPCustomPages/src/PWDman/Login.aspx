<%@ Page Language="C#" AutoEventWireup="true" Inherits="PelmeTro.SPP.CustomPages.PWDman.Login" MasterPageFile="~/PWDman/Site1.Master" Title="Sign in" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <asp:Login ID="Login1" runat="server" UserNameLabelText="E-mail:" TitleText="Sign in" />
    <p><asp:HyperLink ID="HyperLink3" runat="server" Text="Sign in with Windows Live ID" /></p>
    <p>
        <asp:HyperLink ID="HyperLink1" runat="server" NavigateUrl="Forgot.aspx" Text="Forgot your password?" />
        <asp:HyperLink ID="HyperLink2" runat="server" NavigateUrl="/Reg/Registration.aspx" Text="Register" />
    </p>
</asp:Content>
