<%@ Page Language="C#" AutoEventWireup="true" Inherits="PelmeTro.SPP.CustomPages.PWDman.Forgot" MasterPageFile="~/PWDman/Site1.Master" Title="Forgot your password?" %>
<script runat="server">
    // Mono's PasswordRecovery shows its success view even when it refused the answer: show the refusal there.
    void Page_PreRender(object sender, EventArgs e)
    {
        Literal failure = PasswordRecovery1.QuestionTemplateContainer.FindControl("FailureText") as Literal;
        if (failure != null && failure.Text != "") ((Literal)PasswordRecovery1.SuccessTemplateContainer.FindControl("SuccessText")).Text = failure.Text;
    }
</script>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <asp:PasswordRecovery ID="PasswordRecovery1" runat="server" UserNameLabelText="E-mail:">
        <MailDefinition From="spp@localhost" Subject="Your new password" />
        <SuccessTemplate><asp:Literal ID="SuccessText" runat="server" Text="Your password has been sent to you." /></SuccessTemplate>
    </asp:PasswordRecovery>
    <p><a href="Login.aspx">Back to sign in</a></p>
</asp:Content>
