<%@ Page Language="C#" AutoEventWireup="true" Inherits="PelmeTro.SPP.WebRegistration.frmThanks" MasterPageFile="~/Reg/Default.master" Title="Thank you" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>Thank you for registering</h2>
    <p>An e-mail with your password is on its way to you. Use it to
    <asp:HyperLink ID="lnkActivate" runat="server" Text="activate your site" />.</p>
</asp:Content>
