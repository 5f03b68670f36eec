// Stands in for the Accordion control of the AjaxControlToolkit library (not served by NuGet): a list of panes
// (filled from markup in <Panes>) whose headers are all shown and of which only the selected pane's content
// is shown; clicking a header shows that pane's content and hides the others.
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace AjaxControlToolkit
{
    [ParseChildren(true), PersistChildren(false)]
    public class Accordion : WebControl
    {
        private AccordionPaneCollection panes;

        public int SelectedIndex
        {
            get { object o = ViewState["SelectedIndex"]; return o == null ? 0 : (int)o; }
            set { ViewState["SelectedIndex"] = value; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public AccordionPaneCollection Panes
        {
            get
            {
                if (panes == null)
                {
                    panes = new AccordionPaneCollection(this);
                }
                return panes;
            }
        }

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            for (int i = 0; i < Panes.Count; i++)
            {
                Panes[i].Shown = i == SelectedIndex;
            }
            base.RenderContents(writer);
        }
    }

    // The panes are the Accordion's child controls, so that their ViewState and postback events work.
    public class AccordionPaneCollection : CollectionBase
    {
        private readonly Accordion owner;

        internal AccordionPaneCollection(Accordion owner)
        {
            this.owner = owner;
        }

        public AccordionPane this[int index]
        {
            get { return (AccordionPane)List[index]; }
        }

        public void Add(AccordionPane pane)
        {
            List.Add(pane);
        }

        protected override void OnInsertComplete(int index, object value)
        {
            owner.Controls.AddAt(index, (Control)value);
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            owner.Controls.Remove((Control)value);
        }

        protected override void OnClearComplete()
        {
            owner.Controls.Clear();
        }
    }
}
