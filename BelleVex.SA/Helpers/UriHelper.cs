/*
 * Joins URI segments with single separators and resolves a reference against a base URI.
 */
using System;
using System.Linq;

namespace BelleVex.SA.Helpers
{
    public static class UriHelper
    {
        public static string CombineUri(params string[] uriParts)
        {
            string uri = string.Empty;
            if (uriParts != null &&
                uriParts.Count() > 0)
            {
                char[] trims = new char[] { '\\', '/' };
                uri = (uriParts[0] ?? string.Empty).TrimEnd(trims);
                for (int i = 1; i < uriParts.Count(); i++)
                {
                    // Trims slashes and backslashes on both sides of each seam, so "a/" and "/b"
                    // give "a/b"; a null part counts as empty, so ("a", null) gives "a/".
                    uri = string.Format("{0}/{1}",
                        uri.TrimEnd(trims),
                        (uriParts[i] ?? string.Empty).TrimStart(trims));
                }
            }
            return uri;
        }

        public static string CombineUriToString(string baseUri, string relativeOrAbsoluteUri)
        {
            return new System.Uri(new System.Uri(baseUri), relativeOrAbsoluteUri).ToString();
        }
    }
}
