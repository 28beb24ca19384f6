/*
 * Represents one password-question record, an identifier plus its text, together with the list
 * name, description, title and key field that describe where such records are stored. Records come
 * from a new Engine per call, either by identifier through a constructor or by question text
 * through a static finder.
 */
using System;
using PelmeTro.SPP.SharePoint.Integration;

namespace PelmeTro.SPP.Data
{
    [Serializable]
    public class PWDQuestion : SPDataList
    {
        private string _questionID = "";
        private string _question = "";

        public string Question
        {
            get { return _question; }
            set { _question = value; }
        }

        public string QuestionID
        {
            get { return _questionID; }
            set { _questionID = value; }
        }

        #region ISPList Members

        public string ListName
        {
            get { return "System:Questions"; }
        }

        public string Description
        {
            get { return "Questions list"; }
        }

        public string Title
        {
            get { return "Questions"; }
        }

        #endregion

        #region ICRUDList Members

        public PWDQuestion() { }
        /// <summary>
        /// Reads the record whose QuestionID matches ID and copies its two fields into this
        /// instance; User.Question and LoadObjects use this. The parameterless constructor leaves
        /// both fields as empty strings.
        /// </summary>
        public PWDQuestion(string ID)
        {
            Engine oEngine = Engine.Create();
            PWDQuestion pwd = oEngine.readRecord<PWDQuestion>("QuestionID", ID);
            this.QuestionID = pwd.QuestionID;
            this.Question = pwd.Question;
        }

        public static PWDQuestion byQuestion(string sQuestion)
        {
            Engine oEngine = Engine.Create();

            return oEngine.readRecord<PWDQuestion>("Question", sQuestion);

        }

        #endregion

        #region ICRUDList Members


        public string KeyField
        {
            get { return "QuestionID"; }
        }

        #endregion
    }
}
