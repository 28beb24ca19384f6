<%@ Page Language="C#" AutoEventWireup="true" Inherits="PelmeTro.SPP.WebRegistration.frmRegistration" MasterPageFile="~/Reg/Default.master" Title="Registration" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <script type="text/javascript">
        function doLiveID(box) {
            var hint = document.getElementById("liveIDHint");
            if (hint) hint.style.display = box.checked ? "" : "none";
        }
    </script>
    <h2>Registration</h2>
    <table>
        <tr>
            <td>First name:</td>
            <td>
                <asp:TextBox ID="txtFirstName" runat="server" MaxLength="50" />
                <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txtFirstName" ErrorMessage="First name is required." Display="Dynamic" />
                <asp:RegularExpressionValidator ID="RegularExpressionValidator2" runat="server" ControlToValidate="txtFirstName" ValidationExpression="[^<>]{1,50}" ErrorMessage="Please enter a valid first name." Display="Dynamic" />
            </td>
        </tr>
        <tr>
            <td>Surname:</td>
            <td>
                <asp:TextBox ID="txtSurname" runat="server" MaxLength="50" />
                <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="txtSurname" ErrorMessage="Surname is required." Display="Dynamic" />
                <asp:RegularExpressionValidator ID="RegularExpressionValidator3" runat="server" ControlToValidate="txtSurname" ValidationExpression="[^<>]{1,50}" ErrorMessage="Please enter a valid surname." Display="Dynamic" />
            </td>
        </tr>
        <tr>
            <td></td>
            <td>
                <asp:CheckBox ID="CheckBox1" runat="server" Text="Windows Live ID" />
                <span id="liveIDHint" style="display:none">Use the e-mail address of your Live ID; you will sign in at Windows Live.</span>
            </td>
        </tr>
        <tr>
            <td>E-mail:</td>
            <td>
                <asp:TextBox ID="txtEmail" runat="server" MaxLength="100" />
                <asp:RegularExpressionValidator ID="RegularExpressionValidator1" runat="server" ControlToValidate="txtEmail" ValidationExpression="\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*" ErrorMessage="Please enter a valid e-mail address." Display="Dynamic" />
                <asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="txtEmail" ErrorMessage="E-mail is required." Display="Dynamic" />
            </td>
        </tr>
        <tr>
            <td>Company name:</td>
            <td>
                <asp:TextBox ID="txtCoName" runat="server" MaxLength="100" />
                <asp:RequiredFieldValidator ID="RequiredFieldValidator4" runat="server" ControlToValidate="txtCoName" ErrorMessage="Company name is required." Display="Dynamic" />
            </td>
        </tr>
        <tr>
            <td>Postal address:</td>
            <td>
                <asp:TextBox ID="txtPostal" runat="server" TextMode="MultiLine" Rows="4" />
                <asp:RequiredFieldValidator ID="RequiredFieldValidator5" runat="server" ControlToValidate="txtPostal" ErrorMessage="Postal address is required." Display="Dynamic" />
            </td>
        </tr>
        <tr>
            <td>Password question:</td>
            <td>
                <asp:DropDownList ID="ddPWDQuestion" runat="server" DataTextField="Question" DataValueField="QuestionID" />
                <asp:RequiredFieldValidator ID="RequiredFieldValidator6" runat="server" ControlToValidate="ddPWDQuestion" ErrorMessage="Please choose a password question." Display="Dynamic" />
            </td>
        </tr>
        <tr>
            <td>Answer:</td>
            <td>
                <asp:TextBox ID="txtPWDAnswer" runat="server" MaxLength="100" />
                <asp:RequiredFieldValidator ID="RequiredFieldValidator7" runat="server" ControlToValidate="txtPWDAnswer" ErrorMessage="An answer is required." Display="Dynamic" />
            </td>
        </tr>
    </table>
    <asp:Button ID="Button1" runat="server" Text="Next" />
    <asp:Label ID="lblError" runat="server" CssClass="spp-Error" Visible="false" />
</asp:Content>
