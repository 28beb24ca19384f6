/*
 * A publishing editing-menu action for deleting pages that hides itself on every load, while
 * declaring the delete-list-items right and the cross-site publishing authoring state it requires.
 */
using System;
using Microsoft.SharePoint.Publishing.WebControls.EditingMenuActions;
using Microsoft.SharePoint.Publishing.WebControls;
using Microsoft.SharePoint;

namespace PelmeTro.SPP.WebControls
{
    public class SPPDeletePageConsoleAction : ConsoleAction
    {
        private const string DeletePagePostBackEventArgument = "deletePage";

        public SPPDeletePageConsoleAction()
        {
            // Wiring the handler in the constructor means it runs on every Load of this action.
            Load += new EventHandler(SPPDeletePageConsoleAction_Load);
        }

        public void SPPDeletePageConsoleAction_Load(object sender, EventArgs e)
        {
            // Child controls are created before Visible is set to false.
            EnsureChildControls();

            //hide the delete menu item for all users
            this.Visible = false;
        }

        public override void RaisePostBackEvent(string eventArgument)
        {
            base.RaisePostBackEvent(eventArgument);
        }

        /// <summary>
        /// The console uses this right to decide whether the action applies to the current user.
        /// </summary>
        public override SPBasePermissions UserRights
        {
            get
            {
                return SPBasePermissions.DeleteListItems;
            }
        }

        /// <summary>
        /// Internal and static, so the required state can be read without an instance;
        /// RequiredStates returns this value.
        /// </summary>
        internal static AuthoringStates DeletePageRequiredStates
        {
            get
            {
                return AuthoringStates.UserHasCrossSitePublishingPermissions;
            }
        }

        public override AuthoringStates RequiredStates
        {
            get
            {
                return DeletePageRequiredStates;
            }
        }
    }


}
