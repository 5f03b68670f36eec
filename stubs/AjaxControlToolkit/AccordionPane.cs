// Stands in for the AccordionPane control of the AjaxControlToolkit library (not served by NuGet): one pane of
// an Accordion, a naming container holding its Header and Content templates, instantiated at Init so that
// FindControl finds the controls inside and their ViewState and postback events work.
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace AjaxControlToolkit
{
    [ParseChildren(true), PersistChildren(false)]
    public class AccordionPane : WebControl, INamingContainer
    {
        private readonly Panel header = new Panel();
        private readonly Panel content = new Panel();
        internal bool Shown = true;

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ITemplate Header { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty), TemplateInstance(TemplateInstance.Single)]
        public ITemplate Content { get; set; }

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (Header != null)
            {
                Header.InstantiateIn(header);
            }
            if (Content != null)
            {
                Content.InstantiateIn(content);
            }
            Controls.Add(header);
            Controls.Add(content);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            // a click on the header shows this pane's content (the pane's second element) and hides the others'
            header.Attributes["onclick"] = "var p=this.parentNode,a=p.parentNode.children;"
                + "for(var i=0;i<a.length;i++)a[i].children[1].style.display=a[i]==p?'block':'none';";
            header.Style["cursor"] = "pointer";
            content.Style["display"] = Shown ? "block" : "none";
            base.RenderContents(writer);
        }
    }
}
