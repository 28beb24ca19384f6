/*
 * Builds a control tree from an HTML string in which [id] markers stand for server controls
 * registered beforehand through AddControl. Inject splits the string, in order, into literal text
 * and the matching registered controls under one PlaceHolder. Registered controls stay in a shared
 * table until Dispose clears it, so AddControl calls must come before Inject.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections;

namespace PelmeTro.SPP.Common
{
    public class ControlInjector:IDisposable
    {
        private Hashtable _hashControls;

        public ControlInjector()
        {
            this._hashControls = new Hashtable();
        }

        public void AddControl(Control c)
        {
            if (c.ID == null || c.ID == "")
                throw new ArgumentException("Control" + c.ToString() + " must have a valid ID", "c");
            // Hashtable.Add throws if a second control has the same ID.
            this._hashControls.Add(c.ID, c);
        }

        public Control Inject(string html)
        {
            PlaceHolder p = new PlaceHolder();

            // Example: "Hi [name]!" gives the literal "Hi ", then the control registered as name,
            // then the literal "!"; a lone "]" with no "[" stays in the literal text.
            while (html.Length > 0)
            {

                int start = html.IndexOf("[", 0);
                int end = html.IndexOf("]", 0);

                if (end < start)
                    throw new FormatException("your html string is not properly formatted -- a ] was found before a [");

                //if we found a control
                if (start >= 0)
                {
                    // format our literal control from its start to the start of our control tag
                    p.Controls.Add(new LiteralControl(html.Substring(0, start)));

                    //isolate our control name and add our control
                    string controlId = html.Substring(start + 1, end - start - 1);

                    if (!this._hashControls.ContainsKey(controlId))
                        throw new ArgumentNullException("hashControls[" + controlId + "]", "hashControls must contain the control to add");

                    // Adding a control that already has a parent moves it here.
                    p.Controls.Add(this._hashControls[controlId] as Control);

                    //reset our html string
                    html = html.Substring(end + 1);

                }
                else
                {
                    p.Controls.Add(new LiteralControl(html));
                    break;
                }
            }
            return p;
        }

        #region IDisposable Members

        public void Dispose()
        {
            this._hashControls.Clear();
            this._hashControls = null;
        }

        #endregion
    }
}
