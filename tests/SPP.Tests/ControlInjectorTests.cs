/*
 * Defines one set of tests for the markup control injector and runs it against two
 * implementations, through subclasses that supply Add and Inject. Controls are registered by ID,
 * and each "[id]" in the markup is replaced by that control's rendered output.
 */
using System;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using Xunit;

namespace SPP.Tests
{
    public abstract class ControlInjectorTests
    {
        protected abstract void Add(Control control);
        protected abstract Control Inject(string html);

        /// <summary>
        /// Renders the control into a string so the assertions can compare plain HTML.
        /// </summary>
        private static string Render(Control control)
        {
            var text = new StringWriter();
            control.RenderControl(new HtmlTextWriter(text));
            return text.ToString();
        }

        [Fact]
        public void PlacesEachControlAtItsIdInTheMarkup()
        {
            Add(new Literal { ID = "name", Text = "<b>Ann</b>" });
            Add(new Literal { ID = "more", Text = "<a href='/more'>more</a>" });

            // Text around the placeholders, including the tags of both paragraphs, must pass
            // through unchanged.
            Control result = Inject("<p>Hi [name], read</p><p>[more] now</p>");

            Assert.Equal("<p>Hi <b>Ann</b>, read</p><p><a href='/more'>more</a> now</p>", Render(result));
        }

        /// <summary>
        /// A stray ']' before any '[' must raise FormatException. A well-formed placeholder that
        /// names no added control raises ArgumentNullException instead.
        /// </summary>
        [Theory]
        [InlineData("<p>a ] b [name]</p>", typeof(FormatException))]
        [InlineData("<p>[nobody]</p>", typeof(ArgumentNullException))]
        public void RefusesMarkupThatDoesNotNameAnAddedControlProperly(string html, Type refusal)
        {
            Add(new Literal { ID = "name", Text = "Ann" });
            Assert.Throws(refusal, () => Inject(html));
        }

        [Fact]
        public void RefusesAControlWithoutAnId()
        {
            // The ID is checked when AddControl is called, since placeholders find controls only
            // by ID.
            Assert.Throws<ArgumentException>(() => Add(new Literal { Text = "Ann" }));
        }
    }

    /// <summary>
    /// xUnit creates a new instance of the class for each test, so every test starts with an empty
    /// injector.
    /// </summary>
    public class UtilitiesControlInjectorTests : ControlInjectorTests
    {
        private readonly PelmeTro.SPP.Utilities.ControlInjector _injector = new PelmeTro.SPP.Utilities.ControlInjector();
        protected override void Add(Control control) { _injector.AddControl(control); }
        protected override Control Inject(string html) { return _injector.Inject(html); }
    }

    public class CommonControlInjectorTests : ControlInjectorTests
    {
        private readonly PelmeTro.SPP.Common.ControlInjector _injector = new PelmeTro.SPP.Common.ControlInjector();
        protected override void Add(Control control) { _injector.AddControl(control); }
        protected override Control Inject(string html) { return _injector.Inject(html); }
    }
}
