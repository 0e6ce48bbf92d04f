/*
 * Decodes HTML entities and swaps a few characters that are special in URLs for marker tokens and
 * back again.
 */
using System;
using System.Web;

namespace GalveVel.Web
{
    public static class MyHtml
    {
        public static string TransferHtmlToString(string htmlPar)
        {
            try
            {
                // Any decoding exception is turned into an empty string.
                return HttpUtility.HtmlDecode(htmlPar);
            }
            catch
            {
                return "";
            }
        }


        public static String deCodeUrlPart(String urlPart)
        {
            // Reverses enCodeUrlPart. A marker that was already in the original text also becomes
            // its character here, so such input does not survive a round trip unchanged.
            urlPart = urlPart.Replace("-FrFr-", "?");
            urlPart = urlPart.Replace("-UnUn-", "&");
            urlPart = urlPart.Replace("-AuAu-", "!");
            urlPart = urlPart.Replace("-GlGl-", "=");
            urlPart = urlPart.Replace("-PlPl-", "+");
            return urlPart;
        }

        public static String enCodeUrlPart(String urlPart)
        {
            // For example, "a=b&c" becomes "a-GlGl-b-UnUn-c".
            urlPart = urlPart.Replace("?", "-FrFr-");
            urlPart = urlPart.Replace("&", "-UnUn-");
            urlPart = urlPart.Replace("!", "-AuAu-");
            urlPart = urlPart.Replace("=", "-GlGl-");
            urlPart = urlPart.Replace("+", "-PlPl-");
            return urlPart;
        }
    }
}
