using System;

using System.Net;                           // For "WebHeaderCollection" and "HttpWebRequest"

namespace LorvaTor
{
	//
	// "Report Service Webaanroep" definities
	//
	//   Doel is ervoor zorgen dat tekst in lokale taal getoond wordt
	//   Standaard gebruikt de RS webaanroep onderstaande taalspecificatie (amerikaans). 
	//   => Omdat webdienst aanspreektaal nergensop te stellen is,  overridden we hier de webaanroep zelf
	//
	public class RSWebService : ReportService.ReportingService2005
	{
		protected override WebRequest GetWebRequest(Uri uri)
		{
			WebRequest request = base.GetWebRequest(uri);
			// The cast assumes an HTTP endpoint and throws InvalidCastException for any other URI
			// scheme.
			WebHeaderCollection wHead = ((HttpWebRequest)request).Headers;
			// Added to every request this proxy creates, so all report-server responses come back
			// in Dutch.
			wHead.Add("Accept-Language:nl");    // Force request to RS to respond on this language ! (ctype property,label, options, dependson, defaultvalue, etc.)
			return request;
		}
	}
}
