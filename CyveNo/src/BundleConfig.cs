/*
 * Registers named CSS and script bundles so pages can reference one virtual path instead of many
 * files. Each bundle joins its includes in the order listed, which matters when later files rely
 * on earlier ones. With optimizations on, each bundle is served combined and minified as a single
 * request.
 */
using System.Web;
using System.Web.Optimization;
using System.Web.SessionState;

namespace CyveNo
{
    public class BundleConfig
    {
        public static void RegisterBundles(BundleCollection bundles)
        {
            #region CSS

            // Style bundle paths sit inside the same folder as their files, so relative url()
            // references inside the CSS still resolve after bundling. The vendor and elephant
            // sheets are repeated across the login, sign-up and theme bundles.
            bundles.Add(new StyleBundle("~/dist/css/login")
                .Include("~/dist/css/vendor.min.css")
                .Include("~/dist/css/elephant.min.css")
                .Include("~/dist/css/login-3.min.css"));

            bundles.Add(new StyleBundle("~/dist/css/signUp")
                .Include("~/dist/css/vendor.min.css")
                .Include("~/dist/css/elephant.min.css")
                .Include("~/dist/css/signup-2.min.css"));


            bundles.Add(new StyleBundle("~/dist/css/theme")
                .Include("~/dist/css/vendor.min.css")
                .Include("~/dist/css/elephant.min.css")
                .Include("~/dist/css/application.min.css")
                .Include("~/dist/css/sweetalert.css"));

            bundles.Add(new StyleBundle("~/Lib/css/dev")
                .Include("~/Lib/css/dx.common.css")
                .Include("~/Lib/css/dx.light.css")
            );

            #endregion

            #region JS

            bundles.Add(new ScriptBundle("~/bundles/js/login")
                .Include("~/dist/js/vendor.min.js")
                .Include("~/dist/js/elephant.min.js")
            );

            bundles.Add(new ScriptBundle("~/bundles/js/theme")
                .Include("~/dist/js/vendor.min.js")
                .Include("~/dist/js/elephant.min.js")
                .Include("~/dist/js/application.min.js")
                .Include("~/dist/js/sweetalert.min.js")
                .Include("~/dist/js/jquery.blockUI.min.js")
            );

            bundles.Add(new ScriptBundle("~/bundles/js/main")
                .Include("~/dist/scripts/main.min.js")
            );

            // Order here is load order: the cldr core and its event and supplemental modules come
            // before globalize and its number and date modules, and all of these come before
            // dx.all.js.
            bundles.Add(new ScriptBundle("~/bundles/js/dev")
                .Include("~/Lib/js/cldr.js")
                .Include("~/Lib/js/cldr/event.js")
                .Include("~/Lib/js/cldr/supplemental.js")
                .Include("~/Lib/js/globalize.js")
                .Include("~/Lib/js/globalize/number.js")
                .Include("~/Lib/js/globalize/date.js")
                .Include("~/Lib/js/jszip.min.js")
                .Include("~/Lib/js/dx.all.js")
                .Include("~/Lib/js/aspnet/dx.aspnet.data.min.js")
                .Include("~/Lib/underscore-min.js")
            );

            #endregion
        }
    }
}
