/*
 * Exposes the application's User records through ASP.NET membership, with the e-mail address as
 * the user name. ValidateUser, GetUser and ResetPassword all find the record through byName, so
 * one matching rule applies to each. Sign-in compares clear-text passwords, and a reset generates,
 * saves and returns a new clear-text password. The three password flags and the ApplicationName
 * getter return fixed values, and every other member throws NotSupportedException.
 */
using System;
using System.Web.Security;

namespace PelmeTro.SPP.Data.Providers
{
    /// <summary>
    /// Membership over the users that registration stores: users sign in with their e-mail address.
    /// </summary>
    public class SPPMembershipProvider : MembershipProvider
    {
        /// <summary>
        /// Keeps byEmail's record only when its address equals the name ignoring case and the name
        /// is not empty; otherwise it gives null, which each caller treats as an unknown user.
        /// byEmail must not return null, because EmailAddress is read without a check.
        /// </summary>
        private static User byName(string username)
        {
            User usr = User.byEmail(username);
            return string.Equals(usr.EmailAddress, username, StringComparison.OrdinalIgnoreCase) && username != "" ? usr : null;
        }

        public override bool ValidateUser(string username, string password)
        {
            User usr = byName(username);
            // == compares ordinally, so case counts; an unknown user gives false rather than an
            // exception.
            return usr != null && usr.PasswordClearTxt == password;
        }

        public override MembershipUser GetUser(string username, bool userIsOnline)
        {
            User usr = byName(username);
            if (usr == null) return null;
            // The e-mail serves as both user name and address, and UserID is the provider key. The
            // user is always reported approved and not locked out, every date is
            // DateTime.MinValue, and userIsOnline is not used.
            return new MembershipUser(Name, usr.EmailAddress, usr.UserID, usr.EmailAddress, usr.Question.Question, null,
                true, false, DateTime.MinValue, DateTime.MinValue, DateTime.MinValue, DateTime.MinValue, DateTime.MinValue);
        }

        public override string ResetPassword(string username, string answer)
        {
            User usr = byName(username);
            // An unknown user and a wrong answer raise the same exception, and the answer must
            // match exactly, case included.
            if (usr == null || usr.PWDAnswer != answer) throw new MembershipPasswordException("The password answer is incorrect.");
            usr.GeneratePassword();
            usr.Save();
            // The caller receives the new password in clear text; it has already been saved by
            // this point.
            return usr.PasswordClearTxt;
        }

        public override bool EnablePasswordRetrieval { get { return false; } }
        public override bool EnablePasswordReset { get { return true; } }
        public override bool RequiresQuestionAndAnswer { get { return true; } }
        public override string ApplicationName { get { return "/"; } set { throw new NotSupportedException(); } }

        public override MembershipUser CreateUser(string username, string password, string email, string passwordQuestion, string passwordAnswer, bool isApproved, object providerUserKey, out MembershipCreateStatus status) { throw new NotSupportedException(); }
        public override bool ChangePasswordQuestionAndAnswer(string username, string password, string newPasswordQuestion, string newPasswordAnswer) { throw new NotSupportedException(); }
        public override string GetPassword(string username, string answer) { throw new NotSupportedException(); }
        /// <summary>
        /// Password changes go through the User record directly, as the settings page does;
        /// ASP.NET's ChangePassword control calls this method and would get the exception.
        /// </summary>
        public override bool ChangePassword(string username, string oldPassword, string newPassword) { throw new NotSupportedException(); }
        public override void UpdateUser(MembershipUser user) { throw new NotSupportedException(); }
        public override bool UnlockUser(string userName) { throw new NotSupportedException(); }
        public override MembershipUser GetUser(object providerUserKey, bool userIsOnline) { throw new NotSupportedException(); }
        public override string GetUserNameByEmail(string email) { throw new NotSupportedException(); }
        public override bool DeleteUser(string username, bool deleteAllRelatedData) { throw new NotSupportedException(); }
        public override MembershipUserCollection GetAllUsers(int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }
        public override int GetNumberOfUsersOnline() { throw new NotSupportedException(); }
        public override MembershipUserCollection FindUsersByName(string usernameToMatch, int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }
        public override MembershipUserCollection FindUsersByEmail(string emailToMatch, int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }
        /// <summary>
        /// Reading any of these limits, for example through the static Membership class, throws.
        /// </summary>
        public override int MaxInvalidPasswordAttempts { get { throw new NotSupportedException(); } }
        public override int PasswordAttemptWindow { get { throw new NotSupportedException(); } }
        public override bool RequiresUniqueEmail { get { throw new NotSupportedException(); } }
        public override MembershipPasswordFormat PasswordFormat { get { throw new NotSupportedException(); } }
        public override int MinRequiredPasswordLength { get { throw new NotSupportedException(); } }
        public override int MinRequiredNonAlphanumericCharacters { get { throw new NotSupportedException(); } }
        public override string PasswordStrengthRegularExpression { get { throw new NotSupportedException(); } }
    }
}
