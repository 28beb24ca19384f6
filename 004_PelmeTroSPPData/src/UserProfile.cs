/*
 * Holds a user's personal details and maps them to a SharePoint-backed list whose key field is
 * UserID, the same key that User and SiteInformation use. FullName joins the first name and
 * surname with one space, so two empty names give a single space. Reads, saves, deletes and
 * re-keying each go through a new Engine.
 */
using System;
using System.Collections.Generic;
using PelmeTro.SPP.SharePoint.Integration;

namespace PelmeTro.SPP.Data
{
    [Serializable]
    public class UserProfile : SPDataList
    {
        private string _userID = "";
        private string _firstName = "";
        private string _surname = "";
        private string _coName = "";
        private string _postalAddress = "";

        public string PostalAddress
        {
            get { return _postalAddress; }
            set { _postalAddress = value; }
        }

        public string CompanyName
        {
            get { return _coName; }
            set { _coName = value; }
        }

        public string Surname
        {
            get { return _surname; }
            set { _surname = value; }
        }

        public string FirstName
        {
            get { return _firstName; }
            set { _firstName = value; }
        }

        public string FullName
        {
            get { return _firstName + " " + _surname; }
        }

        public string UserID
        {
            get { return _userID; }
            set { _userID = value; }
        }





        #region ISPList Members

        public string ListName
        {
            get { return "System:UserProfile"; }
        }

        public string Description
        {
            get { return "List containing user profile information"; }
        }

        public string Title
        {
            get { return "UserList"; }
        }

        #endregion

        #region ICRUDList Members

        public UserProfile() { }
        /// <summary>
        /// Looks the profile up by UserID; User.byID, byEmail and LoadObjects call this to attach
        /// the profile to an account.
        /// </summary>
        public static UserProfile byID(string ID)
        {
            Engine oEngine = Engine.Create();
            return oEngine.readRecord<UserProfile>("UserID", ID);

        }
        public void Save()
        {
            Engine oEngine = Engine.Create();

            oEngine.Save<UserProfile>(this);
        }
        public void Delete()
        {
            Engine oEngine = Engine.Create();
            oEngine.Delete<UserProfile>(this);
        }
        public void UpdateID(string sNewID)
        {

            Engine oEngine = Engine.Create();
            // The stored record is re-keyed from the current UserID to sNewID before the property
            // changes, because the old value locates the record; User.UpdateID calls this first.
            oEngine.UpdateField<UserProfile>("UserID", this.UserID, sNewID);
            this.UserID = sNewID;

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
