// Stands in for the NoBot control of the AjaxControlToolkit library (not served by NuGet): tells a browser
// that runs the page's script from a program that posts the form straight away.
// At render it keeps a challenge (two random numbers a and b, 100..999) and the time in the Session and writes
//   <input type="hidden" name="<UniqueID>$answer" id="<ClientID>_answer" value="" />
//   <script type="text/javascript">document.getElementById('<ClientID>_answer').value=<a>*<b>;</script>
// so the answer is the product a*b as a decimal integer. On postback IsValid takes the posted "<UniqueID>$answer"
// and is Valid only when it equals a*b and at least ResponseMinimumDelaySeconds passed since that render.
// Each challenge is checked once.
using System;
using System.Web.UI;

namespace AjaxControlToolkit
{
    public enum NoBotState
    {
        Valid,
        InvalidBadResponse,
        InvalidResponseTooSoon,
        InvalidAddressTooActive,
        InvalidBadSession,
        InvalidUnknown
    }

    public class NoBot : Control
    {
        private static readonly Random random = new Random();
        private NoBotState? checkedState;

        public int ResponseMinimumDelaySeconds
        {
            get { object o = ViewState["ResponseMinimumDelaySeconds"]; return o == null ? 2 : (int)o; }
            set { ViewState["ResponseMinimumDelaySeconds"] = value; }
        }

        private string SessionKey
        {
            get { return "NoBot$" + UniqueID; }
        }

        public bool IsValid(out NoBotState state)
        {
            if (checkedState == null)
            {
                checkedState = Check();
            }
            state = checkedState.Value;
            return state == NoBotState.Valid;
        }

        private NoBotState Check()
        {
            long[] challenge = Page.Session[SessionKey] as long[];
            if (challenge == null)
            {
                return NoBotState.InvalidBadSession;
            }
            Page.Session.Remove(SessionKey);
            if (Page.Request.Form[UniqueID + "$answer"] != challenge[0].ToString())
            {
                return NoBotState.InvalidBadResponse;
            }
            if (DateTime.UtcNow.Ticks - challenge[1] < ResponseMinimumDelaySeconds * TimeSpan.TicksPerSecond)
            {
                return NoBotState.InvalidResponseTooSoon;
            }
            return NoBotState.Valid;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            int a, b;
            lock (random)
            {
                a = random.Next(100, 1000);
                b = random.Next(100, 1000);
            }
            Page.Session[SessionKey] = new long[] { (long)a * b, DateTime.UtcNow.Ticks };
            writer.Write("<input type=\"hidden\" name=\"" + UniqueID + "$answer\" id=\"" + ClientID + "_answer\" value=\"\" />");
            writer.Write("<script type=\"text/javascript\">document.getElementById('" + ClientID + "_answer').value="
                + a + "*" + b + ";</script>");
        }
    }
}
