public partial class mail_myMailleft
{
    protected AjaxControlToolkit.Accordion Accordion1;
}
