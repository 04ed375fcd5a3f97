// Stand-in for the deep-linking plug-in: the system handing the app a URL. The host calls Activate;
// a link handed in before anyone subscribes goes to the first subscriber (the app launched by it).
using System;
using System.Collections.Generic;
using System.Net;

namespace ImaginationOverflow.UniversalDeepLinking
{
    public delegate void LinkActivationHandler(LinkActivation linkActivation);

    public class LinkActivation
    {
        public Dictionary<string, string> QueryString = new Dictionary<string, string>();

        public LinkActivation(string uri)
        {
            var query = uri.IndexOf('?');
            var rawQueryString = query < 0 ? "" : uri.Substring(query + 1);
            foreach (var pair in rawQueryString.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split('=', 2);
                QueryString[WebUtility.UrlDecode(parts[0])] = parts.Length > 1 ? WebUtility.UrlDecode(parts[1]) : "";
            }
        }
    }

    public class DeepLinkManager
    {
        public static DeepLinkManager Instance { get; internal set; } = new DeepLinkManager();
        LinkActivationHandler handlers;
        LinkActivation waiting;

        public event LinkActivationHandler LinkActivated
        {
            add
            {
                handlers += value;
                var link = waiting;
                waiting = null;
                if (link != null)
                    value(link);
            }
            remove { handlers -= value; }
        }

        // host side: the system hands the app a link
        public void Activate(string url)
        {
            var link = new LinkActivation(url);
            if (handlers == null)
                waiting = link;
            else
                handlers(link);
        }
    }
}
