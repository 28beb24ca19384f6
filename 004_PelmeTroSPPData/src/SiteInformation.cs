/*
 * Holds a user's site settings (name, theme, font and owning UserID) and maps them to a
 * SharePoint-backed list keyed by UserID. Setting Font also derives a display name, and
 * UrlFriendlyName exposes the name in URL form, which User.bySiteName matches against. The static
 * finders and the instance Save, Delete and UpdateID methods each create a new Engine for every
 * call.
 */
using System;
using PelmeTro.SPP.SharePoint.Integration;
using PelmeTro.SPP.Common;

namespace PelmeTro.SPP.Data
{
    [Serializable]
    public class SiteInformation : SPDataList
    {
        private string _name = "";
        private string _font = "";
        private string _theme = "";
        private string _userID = "";
        private string _fontDisplay = "";

        public string UserID
        {
            get { return _userID; }
            set { _userID = value; }
        }

        public string Theme
        {
            get { return _theme; }
            set { _theme = value; }
        }

        public string Font
        {
            get { return _font; }
            set
            {
                // The setter derives FontDisplay from the path. It cuts after the last backslash
                // if one is present and otherwise after the last slash, then drops the last
                // extension and turns underscores into spaces, so "fonts/Open_Sans.ttf" gives
                // "Open Sans".
                _font = value;
                string split = "/";
                if (_font.IndexOf("\\") != -1)
                {
                    split = "\\";
                }
                _fontDisplay = _font.Substring(_font.LastIndexOf(split) + 1);
                int extIndex = _fontDisplay.LastIndexOf(".");
                if (extIndex != -1)
                {
                    _fontDisplay = _fontDisplay.Substring(0, extIndex);
                }
                _fontDisplay = _fontDisplay.Replace("_", " ");
            }
        }

        public string FontDisplay
        {
            get { return _fontDisplay; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string UrlFriendlyName
        {
            get { return Utils.FormatStringForUrl(_name); }
        }



        #region ISPList Members

        public string ListName
        {
            get { return "System:SiteInfo"; }
        }

        public string Description
        {
            get { return "Site information."; }
        }

        public string Title
        {
            get { return "SiteInfo"; }
        }

        #endregion

        #region ICRUDList Members

        public SiteInformation() { }
        public static SiteInformation byID(string ID)
        {
            Engine oEngine = Engine.Create();
            return oEngine.readRecord<SiteInformation>("UserID", ID);
        }
        public static SiteInformation byName(string sName)
        {
            Engine oEngine = Engine.Create();
            return oEngine.readRecord<SiteInformation>("Name", sName);
        }
        public static bool Exists(string sName)
        {
            SiteInformation oSI = byName(sName);
            // The result is true only when the returned record's name equals sName after both are
            // lowercased and trimmed, so a record with any other name counts as absent.
            return oSI.Name.ToLower().Trim() == sName.ToLower().Trim();
        }
        public void Save()
        {
            Engine oEngine = Engine.Create();
            oEngine.Save<SiteInformation>(this);
        }
        public void Delete()
        {
            Engine oEngine = Engine.Create();

            oEngine.Delete<SiteInformation>(this);

        }
        public void UpdateID(string sNewID)
        {
            Engine oEngine = Engine.Create();

            // The stored key field is changed from the old UserID to sNewID before the in-memory
            // value changes, because the old value is what locates the record.
            oEngine.UpdateField<SiteInformation>("UserID", this.UserID, sNewID);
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
