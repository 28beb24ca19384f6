<%@ Page Language="C#" AutoEventWireup="true" Inherits="PelmeTro.SPP.WebRegistration.Redirector" MasterPageFile="~/Reg/Default.master" Title="Windows Live ID" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <p>Please wait while we take you to the Windows Live ID sign-in page...</p>
</asp:Content>
