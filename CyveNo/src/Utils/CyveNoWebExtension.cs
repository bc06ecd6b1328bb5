/*
 * Reads the friendly-URL segment at a 1-based position and converts it to T. It returns default(T)
 * when there are too few segments or the segment is blank; for example, segments AG1, 6, 2023 with
 * position 3 give 2023.
 */
using Microsoft.AspNet.FriendlyUrls;
using GalriNo.Extensions;
using System.Linq;
using System.Web;

namespace CyveNo.Utils
{
    public static class CyveNoWebExtension
    {
        public static T GetQueryStringValue<T>(this HttpRequest request, int position = 1)
        {
            var segments = request.GetFriendlyUrlSegments();
            if (!segments.Any() || segments.Count < position)
            {
                return default(T);
            }
            var urlValue = segments.Skip(position - 1).FirstOrDefault();
            if (string.IsNullOrWhiteSpace(urlValue))
            {
                return default(T);
            }
            var result = urlValue.To<T>();
            return result;
        }
    }
}
