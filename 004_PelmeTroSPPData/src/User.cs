/*
 * Models an account record and ties it to its profile, site information and password question; the
 * profile and site information share its UserID. Create builds a new account with a fresh GUID and
 * an encrypted generated password. The finders load the record and then its profile and site
 * information, while Save, Delete and UpdateID carry over to those companion records. FromCache
 * keeps one fully loaded User per current identity in the application cache under "user:" plus
 * that identity, and ReloadCache replaces that entry.
 */
using System;
using PelmeTro.SPP.SharePoint.Integration;
using PelmeTro.SPP.Common;

namespace PelmeTro.SPP.Data
{
    [Serializable]
    public class User : SPDataList
    {
        private string _userID = "";

        private string _name = "";
        private string _emailAddress = "";
        private string _passwordQuestion = "";
        private string _passwordAnswer = "";
        private string _pwd = "";
        private string _activateToken = "";
        private UserProfile _profile;
        private SiteInformation _siteInfo;
        private PWDQuestion _question;

        private bool _pwdChange;

        private bool _isLiveID;
        public bool IsLiveID
        {
            get { return _isLiveID; }
            set { _isLiveID = value; }
        }

        public bool PasswordChange
        {
            get { return _pwdChange; }
            set { _pwdChange = value; }
        }
        public string ActivateToken
        {
            get { return _activateToken; }
            set { _activateToken = value; }
        }

        public string Password
        {
            get { return _pwd; }
            set { _pwd = value; }
        }

        /// <summary>
        /// Decrypts the stored Password on each read, so Password is expected to hold the form that
        /// Utils.Encrypt produces, as set by Create and GeneratePassword.
        /// </summary>
        public string PasswordClearTxt
        {
            get { return Utils.Decrypt(_pwd); }
        }
        public PWDQuestion Question
        {
            get
            {
                // The question is built from the stored question identifier on first access and
                // reused after that.
                if (_question == null)
                {
                    _question = new PWDQuestion(_passwordQuestion);
                }
                return _question;
            }
        }
        public SiteInformation SiteInformation
        {
            get
            {
                if (_siteInfo == null)
                {
                    _siteInfo = SiteInformation.byID(_userID);
                }
                return _siteInfo;
            }
        }
        public UserProfile Profile
        {
            get
            {
                if (_profile == null)
                {
                    _profile = UserProfile.byID(_userID);
                }
                return _profile;
            }
        }

        public string PWDAnswer
        {
            get { return _passwordAnswer; }
            set { _passwordAnswer = value; }
        }

        public string PWDQuestion
        {
            get { return _passwordQuestion; }
            set { _passwordQuestion = value; }
        }

        public string EmailAddress
        {
            get { return _emailAddress; }
            set { _emailAddress = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string UserID
        {
            get { return _userID; }
            set
            {
                // Changing the ID also updates any profile and site information already loaded in
                // memory, so they stay keyed to this user; companions not yet loaded are left
                // untouched.
                _userID = value;
                if (_profile != null)
                {
                    _profile.UserID = _userID;
                }
                if (_siteInfo != null)
                {
                    _siteInfo.UserID = _userID;
                }
            }
        }

        public static User Create()
        {
            User usr = new User();
            // A new GUID string becomes the shared key and is copied into fresh profile and site
            // information objects before anything is saved.
            usr._userID = Guid.NewGuid().ToString();
            usr._profile = new UserProfile();
            usr._profile.UserID = usr._userID;
            usr._siteInfo = new SiteInformation();
            usr._siteInfo.UserID = usr._userID;
            usr.Password = Utils.Encrypt(Utils.GeneratePassword());
            return usr;
        }

        public User() { }
        public static User byID(string ID)
        {
            Engine oEngine = Engine.Create();

            User usr = oEngine.readRecord<User>("UserID", ID);

            // The companions are looked up with the requested ID, not with the ID read back from
            // the record.
            usr._profile = UserProfile.byID(ID);
            usr._siteInfo = SiteInformation.byID(ID);

            return usr;
        }
        public void UpdateID(string sNewID)
        {
            // The companion records are re-keyed first, through the lazy properties, while
            // this.UserID still holds the old key. The user record follows, and the final
            // assignment also updates the companions loaded in memory.
            this.Profile.UpdateID(sNewID);
            this.SiteInformation.UpdateID(sNewID);

            Engine oEngine = Engine.Create();
            oEngine.UpdateField<User>("UserID", this.UserID, sNewID);
            this.UserID = sNewID;
        }

        public static User byEmail(string EmailAddress)
        {
            Engine oEngine = Engine.Create();

            User usr = oEngine.readRecord<User>("EmailAddress", EmailAddress);

            usr._profile = UserProfile.byID(usr.UserID);
            usr._siteInfo = SiteInformation.byID(usr.UserID);

            return usr;
        }
        public static User bySiteName(string sSiteName)
        {
            foreach (SiteInformation oSI in Engine.Create().readAllRecords<SiteInformation>())
            {
                // Scans every site information record and compares its URL-friendly name without
                // regard to case. When nothing matches, an empty User with blank fields is
                // returned instead of null.
                if (string.Equals(oSI.UrlFriendlyName, sSiteName, StringComparison.OrdinalIgnoreCase))
                {
                    return byID(oSI.UserID);
                }
            }
            return new User();
        }
        public static bool Exists(string EmailAddress)
        {
            User oUsr = byEmail(EmailAddress);

            // The result is true only when the loaded user's email equals the argument after both
            // are trimmed and lowercased.
            return oUsr.EmailAddress.Trim().ToLower() == EmailAddress.Trim().ToLower();
        }

        public static User FromCache()
        {
            Engine oEngine = Engine.Create();
            string sCurrentUser = oEngine.CurrentUser();

            // The cache key is "user:" plus the identity returned by CurrentUser. On a cache miss,
            // that same identity is looked up as an email address.
            if (Cache.Engine.Contains("user:" + sCurrentUser))
            {
                return Cache.Engine.Get<User>("user:" + sCurrentUser);
            }
            else
            {
                User usr = User.byEmail(sCurrentUser);
                usr.LoadObjects();

                Cache.Engine.Add("user:" + sCurrentUser, usr);
                return usr;
            }
        }

        public static void ReloadCache()
        {
            Engine oEngine = Engine.Create();
            string sCurrentUser = oEngine.CurrentUser();
            
            User usr = User.byEmail(sCurrentUser);
            usr.LoadObjects();

            // Reload replaces the entry with a freshly read user, so later FromCache calls see
            // saved changes.
            Cache.Engine.Reload("user:" + sCurrentUser, usr);
        }

        /// <summary>
        /// Fills only the companions that are still null, so a cached object carries all three and
        /// its lazy properties need no further reads.
        /// </summary>
        private void LoadObjects()
        {
            if (_question == null)
            {
                _question = new PWDQuestion(_passwordQuestion);
            }
            if (_siteInfo == null)
            {
                _siteInfo = SiteInformation.byID(_userID);
            }
            if (_profile == null)
            {
                _profile = UserProfile.byID(_userID);
            }
        }

        public void Delete()
        {
            Engine oEngine = Engine.Create();

            // The companions are deleted before the user record, and only if already loaded;
            // companions that were never loaded stay in their lists.
            if (_siteInfo != null)
            {
                _siteInfo.Delete();
            }
            if (_profile != null)
            {
                _profile.Delete();
            }

            oEngine.Delete<User>(this);

        }
        public void GeneratePassword()
        {
            this.Password = Utils.Encrypt(Utils.GeneratePassword());
        }

        #region ISPList Members

        public string ListName
        {
            get { return "System:Users"; }
        }

        public string Description
        {
            get { return "User information"; }
        }

        public string Title
        {
            get { return "Users"; }
        }

        #endregion

        #region ICRUDList Members

        public void Save()
        {
            // The companions are saved before the user record, again only those already loaded or
            // created by Create.
            if (_siteInfo != null)
            {
                _siteInfo.Save();
            }
            if (_profile != null)
            {
                _profile.Save();
            }

            Engine oEngine = Engine.Create();
            oEngine.Save<User>(this);
        }

        #endregion
        #region ICRUDList Members


        public string KeyField
        {
            get { return "UserID"; }
        }

        #endregion
        
    }
}
