/*
 * Exercises the users grid API with DevExtreme load options built from name/value pairs: a total
 * count, a sorted two-row page and an email filter. It also checks that a call without the caller
 * header is refused, and that a page helper reads URL segments by position. Each grid call gets a
 * fresh controller from WebTestContext, which also replaces HttpContext.Current.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Http.Results;
using CyveNo.Controllers;
using CyveNo.Core.Domain.Dto;
using CyveNo.Models;
using CyveNo.Utils;
using DevExtreme.AspNet.Data.Helpers;
using DevExtreme.AspNet.Data.ResponseModel;
using Xunit;

namespace CyveNo.Tests.Web
{
    public class ApiAndPageTests
    {
        /// <summary>
        /// The parser asks the lookup for each option key; a key missing from the dictionary
        /// returns null and leaves that option unset. For example, skip "1" and take "2" give Skip
        /// 1 and Take 2.
        /// </summary>
        private static DataSourceLoadOptions Options(Dictionary<string, string> query)
        {
            var options = new DataSourceLoadOptions();
            DataSourceLoadOptionsParser.Parse(options, key => query.TryGetValue(key, out var value) ? value : null);
            return options;
        }

        [Fact]
        public void Users_grid_pages_and_filters_the_merchants_users()
        {
            var controller = WebTestContext.Controller<AccountController>();
            // Going through dynamic reaches Content without naming the action's concrete result
            // type.
            var all = (LoadResult)((dynamic)controller.GetUsers(Options(new Dictionary<string, string> { ["requireTotalCount"] = "true" }))).Content;
            var total = all.totalCount;
            // At least five users keep the skip-1, take-2 page fully inside the list.
            Assert.True(total >= 5);

            controller = WebTestContext.Controller<AccountController>();
            var page = (LoadResult)((dynamic)controller.GetUsers(Options(new Dictionary<string, string>
                { ["skip"] = "1", ["take"] = "2", ["requireTotalCount"] = "true", ["sort"] = "[{\"selector\":\"UserId\",\"desc\":false}]" }))).Content;
            var rows = page.data.Cast<UserAccountDto>().ToList();
            // totalCount counts every matching user, not just the two rows on the page.
            Assert.Equal(total, page.totalCount);
            Assert.Equal(2, rows.Count);
            // The sort selector orders by UserId ascending, so the page rows must rise.
            Assert.True(rows[0].UserId < rows[1].UserId);

            controller = WebTestContext.Controller<AccountController>();
            var filtered = (LoadResult)((dynamic)controller.GetUsers(Options(new Dictionary<string, string>
                { ["requireTotalCount"] = "true", ["filter"] = "[\"Email\",\"contains\",\"approver\"]" }))).Content;
            // Only one user's email contains "approver", so the filter must narrow the count to 1.
            Assert.Equal(1, filtered.totalCount);
            Assert.Equal("approver@demo.example", filtered.data.Cast<UserAccountDto>().Single().Email);
        }

        [Fact]
        public void Users_grid_without_the_caller_header_is_refused()
        {
            // With serviceUser null, no Tss-SerUI header is added to the request.
            var controller = WebTestContext.Controller<AccountController>(serviceUser: null);
            Assert.IsType<BadRequestErrorMessageResult>(controller.GetUsers(Options(new Dictionary<string, string>())));
        }

        [Fact]
        public void Page_reads_the_url_segments_after_its_path()
        {
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/Account/ChangePassword/MTI/2", ""), new HttpResponse(new StringWriter()));
            // The helper reads segments from this Items entry, using 1-based positions: 1 gives
            // "MTI", 2 converts "2" to int 2, and 3 is past the end, so it gives null.
            HttpContext.Current.Items["Microsoft.AspNet.FriendlyUrls.Segments"] = new List<string> { "MTI", "2" };
            var request = HttpContext.Current.Request;

            Assert.Equal("MTI", request.GetQueryStringValue<string>(1));
            Assert.Equal(2, request.GetQueryStringValue<int>(2));
            Assert.Null(request.GetQueryStringValue<string>(3));
        }
    }
}
