<%@ Page Language="C#" AutoEventWireup="true" Inherits="PelmeTro.SPP.CustomPages.Settings.ChangePWD" MasterPageFile="~/Settings/Site1.Master" Title="Change password" %>
<asp:Content ID="Content1" ContentPlaceHolderID="PlaceHolderMain" runat="server">
    <h2>Change password</h2>
    <table>
        <tr><td>E-mail:</td><td><asp:Label ID="Label1" runat="server" /></td></tr>
        <tr>
            <td>Current password:</td>
            <td>
                <asp:TextBox ID="txtPassword" runat="server" TextMode="Password" />
                <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="txtPassword" ErrorMessage="Please enter your current password." Display="Dynamic" />
            </td>
        </tr>
        <tr>
            <td>New password:</td>
            <td>
                <asp:TextBox ID="txtNewPassword" runat="server" TextMode="Password" />
                <asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="txtNewPassword" ErrorMessage="Please enter a new password." Display="Dynamic" />
            </td>
        </tr>
        <tr>
            <td>Confirm new password:</td>
            <td>
                <asp:TextBox ID="txtConfirm" runat="server" TextMode="Password" />
                <asp:RequiredFieldValidator ID="RequiredFieldValidator4" runat="server" ControlToValidate="txtConfirm" ErrorMessage="Please confirm the new password." Display="Dynamic" />
                <asp:CompareValidator ID="CompareValidator1" runat="server" ControlToValidate="txtConfirm" ControlToCompare="txtNewPassword" Operator="Equal" Type="String" ErrorMessage="The passwords do not match." Display="Dynamic" />
            </td>
        </tr>
    </table>
    <asp:Button ID="Button1" runat="server" Text="Save" />
    <asp:Button ID="Button2" runat="server" Text="Cancel" CausesValidation="false" />
    <asp:Label ID="lblError" runat="server" CssClass="spp-Error" Visible="false" />
</asp:Content>
