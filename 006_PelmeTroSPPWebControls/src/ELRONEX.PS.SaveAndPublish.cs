/*
 * Adds an editing-menu action labelled "Publish Page" whose link is a client postback carrying a
 * fixed event argument, which RaisePostBackEvent matches before acting. On that postback it checks
 * in the current page file if it is checked out, turns on and saves minor versioning for the
 * page's list if it is off, publishes the file and checks it out again. If all of these succeed it
 * redirects to the list item's URL. A SharePoint error instead shows a console error that offers
 * an exit-without-saving action.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Publishing.WebControls;
using Microsoft.SharePoint.Publishing.WebControls.EditingMenuActions;
using System.Web.SessionState;

namespace PelmeTro.SPP.WebControls
{
    public sealed class SaveAndPublishAction : ConsoleAction
    {
        private const string SaveAndPublishActionEventArgument = "SaveAndPublishAction";

        public SaveAndPublishAction()
        {
            DisplayText = "Publish Page";
        }

        public override SPBasePermissions UserRights
        {
            get
            {
                return SPBasePermissions.CancelCheckout;
            }
        }

        public override AuthoringStates RequiredStates
        {
            get
            {
                return (AuthoringStates)0x0200000000048200;
            }
        }

        public override void RaisePostBackEvent(string eventArgument)
        {
            // Postbacks with any other argument are ignored; NavigateUrl is what sends this exact
            // string.
            if (eventArgument == SaveAndPublishActionEventArgument)
            {
                bool published = false;
                try
                {
                    try
                    {
                        if (SPContext.Current.File.CheckedOutBy != null)
                        {
                            SPContext.Current.File.CheckIn(string.Empty);
                        }
                        if (!SPContext.Current.List.EnableMinorVersions)
                        {
                            // Update saves the changed versioning flag on the list before Publish
                            // is called.
                            SPContext.Current.List.EnableMinorVersions = true;
                            SPContext.Current.List.Update();
                        }
                        SPContext.Current.File.Publish(string.Empty);
                        // Checking the file out again after publishing leaves the page checked
                        // out.
                        SPContext.Current.File.CheckOut();
                        // Set only after every call above returns, so a failure part way through
                        // skips the redirect.
                        published = true;
                    }
                    catch (Microsoft.SharePoint.SPException sharePointException)
                    {
                        // The error node is the parent, and its only child holds the
                        // exit-without-saving action; ConsoleError receives the parent.
                        ConsoleNode checkoutDiscardError = new ConsoleNode();

                        ConsoleNode exitWithoutSaving = new ConsoleNode(checkoutDiscardError);
                        exitWithoutSaving.Action = new ExitWithoutSavingAction();
                        exitWithoutSaving.Action.ID = "checkOutDiscardErrorActionExitNoSave";

                        checkoutDiscardError.ChildConsoleNodes.Add(exitWithoutSaving);

                        ShowError(
                            sharePointException,
                            new ConsoleError(sharePointException.Message, checkoutDiscardError)
                        );
                    }
                }
                finally
                {
                    // a redirect ends the response: only on success, so that a failure is shown
                    if (published) SPUtility.Redirect(SPContext.Current.ListItemServerRelativeUrl, SPRedirectFlags.Default, Context);
                }
            }
        }

        public override string NavigateUrl
        {
            get
            {
                return "javascript:" + Page.ClientScript.GetPostBackEventReference(this, SaveAndPublishActionEventArgument);
            }
        }
    }
}
