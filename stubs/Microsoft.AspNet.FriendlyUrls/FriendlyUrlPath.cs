// Stand-in for Microsoft.AspNet.FriendlyUrls: maps an extensionless path to the page file found by the
// longest existing path prefix; the rest of the path are the URL segments.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AspNet.FriendlyUrls
{
    internal static class FriendlyUrlPath
    {
        // "~/Account/ChangePassword/abc" -> "~/Account/ChangePassword.aspx" with segments ["abc"]
        internal static bool TryResolve(string appRelativePath, string extension, Func<string, bool> fileExists,
            out string virtualPath, out IList<string> segments)
        {
            virtualPath = null;
            segments = null;
            if (appRelativePath == null || !appRelativePath.StartsWith("~/", StringComparison.Ordinal))
                return false;

            var parts = appRelativePath.Substring(2).TrimEnd('/').Split('/');
            for (var length = parts.Length; length > 0; length--)
            {
                if (parts[length - 1].Length == 0)
                    continue;
                var candidate = "~/" + string.Join("/", parts, 0, length) + extension;
                if (!fileExists(candidate))
                    continue;
                virtualPath = candidate;
                segments = parts.Skip(length).ToList();
                return true;
            }
            return false;
        }
    }
}
