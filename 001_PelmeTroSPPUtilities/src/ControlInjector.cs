#region Using
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections;
#endregion

namespace PelmeTro.SPP.Utilities {
	/// <summary>
	/// This control injector class can be used to inject controls onto a page by using the Inject method.  a sample use is:
	/// ControlInjector ci = new ControlInjector();
	/// ci.AddControl(webLink);
	/// LinkButton b = new LinkButton();
	/// b.Text = "inject from 2";
	/// ci.AddControl(b);
	/// PlaceHolder.Controls.Add(ci.Inject("&lt;p&gt;this is a first paragraph [LearnMoreLink] &lt;/p&gt;&lt;p&gt;second paragraph [View_All]&lt;/p&gt;"));
	/// </summary>
	public class ControlInjector : IDisposable {
		private Hashtable _hashControls;

		/// <summary>
		/// constructor -- initializes
		/// </summary>
		public ControlInjector() {
			_hashControls = new Hashtable();
		}

		/// <summary>
		/// adds control so that it can be injected in the midst of a string passed by inject below.
		/// </summary>
		/// <param name="c"></param>
		public void AddControl(Control c) {
			if (c.ID == null || c.ID == String.Empty) {
				throw new ArgumentException("Control" + c.ToString() + " must have a valid ID", "c");
			}
			_hashControls.Add(c.ID,c);
		}

		/// <summary>
		/// injects controls into an html string markup.  the control identifiers are to be inserted into the html string in 
		/// brackets, for example:
		/// &lt;p&gt;this is a link to google [link]&lt;/p&gt;
		/// in this case, a control should be added with an id of link in order to do the injection.  Use AddControl above in 
		/// this case.
		/// </summary>
		/// <param name="html"></param>
		/// <returns></returns>
		public Control Inject(string html) {
			PlaceHolder phWrapper = new PlaceHolder();
			while (html.Length > 0) {
				int start = html.IndexOf("[",0);
				int end = html.IndexOf("]",0);
				if (end < start) {
					//error in this case -- the format is wrong.
					throw new FormatException("your html string is not properly formatted -- a ] was found before a [");
				}
				if (start >= 0) {
					//we found a control to be injected
					phWrapper.Controls.Add(new LiteralControl(html.Substring(0,start)));
					string controlId = html.Substring(start + 1, end - start - 1);
					if (!_hashControls.ContainsKey(controlId)) {
						throw new ArgumentNullException("hashControls[" + controlId + "]","hashControls must contain the control to add");
					}
					phWrapper.Controls.Add(_hashControls[controlId] as Control);
					//rewrite the html to be the end of the string
					html = html.Substring(end + 1);
				} else {
					phWrapper.Controls.Add(new LiteralControl(html));
					break;
				}
			}
			return phWrapper;
		}

		/// <summary>
		/// IDisposable implementation . . .
		/// </summary>
		public void Dispose() {
			_hashControls.Clear();
			_hashControls = null;
		}
	}
}
