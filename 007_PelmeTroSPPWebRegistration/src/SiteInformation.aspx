<%@ Page Language="C#" AutoEventWireup="true" Inherits="PelmeTro.SPP.WebRegistration.frmSiteInformation" MasterPageFile="~/Reg/Default.master" Title="Site information" %>
<%@ Register TagPrefix="spp" Namespace="PelmeTro.SPP.WebControls" Assembly="PelmeTro.SPP.WebControls" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>Site information</h2>
    <table>
        <tr>
            <td>Site name:</td>
            <td>
                <asp:TextBox ID="txtSite" runat="server" MaxLength="50" />
                <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txtSite" ErrorMessage="Site name is required." Display="Dynamic" />
            </td>
        </tr>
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
    <asp:Button ID="Button2" runat="server" Text="Back" CausesValidation="false" />
    <asp:Button ID="Button1" runat="server" Text="Next" />
    <asp:Label ID="lblError" runat="server" CssClass="spp-Error" Visible="false" />
</asp:Content>
