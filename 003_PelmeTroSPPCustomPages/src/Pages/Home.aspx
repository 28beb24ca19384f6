<%@ Page Language="C#" MasterPageFile="~/SPP.master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="PlaceHolderMain" runat="server">
    <h2>Welcome</h2>
    <p>Welcome to your new site.</p>
</asp:Content>
