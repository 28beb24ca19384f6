<%@ Page Language="C#" AutoEventWireup="true" Inherits="PelmeTro.SPP.WebRegistration.frmActivate" MasterPageFile="~/Reg/Default.master" Title="Activate your site" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <script type="text/javascript">
        function caller(userID, token, step, labelID, autoLoginUrl) {
            var label = document.getElementById(labelID);
            var show = function (text) { if (label) { label.textContent = text; } };
            if (step > 1) {
                show("Your site is ready. Signing you in...");
                window.location = autoLoginUrl;
                return;
            }
            var mode = (step == 0) ? "create" : "assign";
            show((step == 0) ? "Creating your site..." : "Assigning you to your site...");
            var xhr = new XMLHttpRequest();
            xhr.open("GET", "Activate.aspx?ID=" + encodeURIComponent(userID) + "&Token=" + encodeURIComponent(token) + "&Mode=" + mode, true);
            xhr.onreadystatechange = function () {
                if (xhr.readyState != 4) return;
                // the answer is the text before any markup (an error's stack trace comment, or a page that Mono went on to render after Response.End)
                var answer = (xhr.responseText || "").split("<")[0].replace(/^\s+|\s+$/g, "");
                if (answer == "success") {
                    caller(userID, token, step + 1, labelID, autoLoginUrl);
                } else {
                    show(answer != "" ? answer : "Error - the server answered " + xhr.status + ".");
                }
            };
            xhr.send(null);
        }
    </script>
    <h2>Activate your site</h2>
    <asp:Panel ID="Panel1" runat="server">
        <table>
            <tr><td>User name:</td><td><asp:Label ID="Label1" runat="server" /></td></tr>
            <tr>
                <td>Password from your e-mail:</td>
                <td>
                    <asp:TextBox ID="txtPassword" runat="server" TextMode="Password" />
                    <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="txtPassword" ErrorMessage="Please enter the password from your e-mail." Display="Dynamic" />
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
        <asp:Button ID="btnAccept" runat="server" Text="Activate" />
        <asp:Label ID="lblError" runat="server" CssClass="spp-Error" Visible="false" />
    </asp:Panel>
    <asp:Panel ID="Panel2" runat="server" Visible="false">
        <asp:Image ID="Image1" runat="server" ImageUrl="~/_layouts/images/progress.svg" AlternateText="Working" />
        <asp:Label ID="Label2" runat="server" Text="Please wait..." />
    </asp:Panel>
</asp:Content>
