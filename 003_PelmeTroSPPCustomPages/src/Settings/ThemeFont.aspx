<%@ Page Language="C#" AutoEventWireup="true" Inherits="PelmeTro.SPP.CustomPages.Settings.ThemeFont" MasterPageFile="~/Settings/Site1.Master" Title="Theme and font" %>
<%@ Register TagPrefix="spp" Namespace="PelmeTro.SPP.WebControls" Assembly="PelmeTro.SPP.WebControls" %>
<asp:Content ID="Content1" ContentPlaceHolderID="PlaceHolderMain" runat="server">
    <h2>Theme and font</h2>
    <table>
        <tr>
            <td>Font:</td>
            <td><spp:SPPFontSelector ID="SPPFontSelector1" runat="server" /></td>
        </tr>
        <tr>
            <td>Theme:</td>
            <td><spp:SPPThemeSelector ID="SPPThemeSelector1" runat="server" /></td>
        </tr>
        <tr>
            <td></td>
            <td>
                <asp:Image ID="Image1" runat="server" AlternateText="Theme preview" /><br />
                <asp:Label ID="Label1" runat="server" />
            </td>
        </tr>
    </table>
    <asp:Button ID="Button1" runat="server" Text="Save" />
    <asp:Button ID="Button2" runat="server" Text="Cancel" CausesValidation="false" />
    <asp:Label ID="lblError" runat="server" CssClass="spp-Error" Visible="false" />
</asp:Content>
