/*
 * Main master page. At Init it sets up an anti-forgery token that ties view state to a cookie and
 * the user name; at Load it builds the signed-in user's display info and menu. Page_Load needs a
 * content page deriving from BasePage with user settings, otherwise the user info and menu fields
 * stay null. LoadUserInfo must run before LoadUserAccess, because the menu query receives the user
 * info it builds. BuildNode and RenderNavbarNode turn the session-cached menu list into a tree and
 * then into sidebar HTML.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using CyveNo.Core;
using CyveNo.Core.Domain;
using CyveNo.Core.Extensions;
using CyveNo.Data.Entity;
using StringExtensions = System.String;
using CyveNo.Web;
using GalriNo.Web.Configuration;
using GalriNo.Configuration;
using GalriNo.Extensions;
using System.Text;

namespace CyveNo
{
    public class Site : MasterPage
    {
        private const string AntiXsrfTokenKey = "__AntiXsrfToken";
        private const string AntiXsrfUserNameKey = "__AntiXsrfUserName";
        private string _antiXsrfTokenValue;

        private UserSettings _userSettings;

        /// <summary>
        /// Flat list of the user's menu entries, taken from session or loaded on a cache miss;
        /// nesting is expressed through ParentId.
        /// </summary>
        private List<Navbar> _navbars;

        private TssUserInfo _userInfo;

        protected ContentPlaceHolder PageLevelStyleSection;
        protected ContentPlaceHolder HeadSection;
        protected HtmlForm form1;
        protected ContentPlaceHolder ContentSection;
        protected ContentPlaceHolder PageLevelScriptSection;

        public class NavbarNode
        {
            public Navbar Item { get; set; }
            public List<NavbarNode> Children { get; set; } = new List<NavbarNode>();
        }

        /// <summary>
        /// Builds a subtree by scanning the full list for items whose ParentId equals this item's
        /// Id, sorting them by Order and recursing into each one. Every node rescans the whole
        /// list, and the parent links must not form a cycle or the recursion never ends.
        /// </summary>
        protected NavbarNode BuildNode(Navbar item, IEnumerable<Navbar> allItems)
        {
            var node = new NavbarNode { Item = item };
            var children = allItems.Where(x => x.ParentId == item.Id).OrderBy(x => x.Order);
            foreach (var child in children)
            {
                node.Children.Add(BuildNode(child, allItems));
            }
            return node;
        }

        public string RenderNavbarNode(NavbarNode node)
        {
            var html = new StringBuilder();
            // A node is a leaf only when it is not flagged as a parent and has no children. A node
            // flagged IsParent with no children still renders as a submenu header, but without a
            // nested list.
            if (!node.Item.IsParent && node.Children.Count == 0) // Leaf node
            {
                html.Append("<li class=\"sidenav-item\">");
                html.Append($"<a href=\"{ResolveUrl(node.Item.Url)}\">");
                if (IsItemotifyEnabled(node.Item))
                {
                    html.Append($"<span class=\"sidenav-badge badge badge-danger\">{GetMenuItemNotifyTypeName(node.Item.GetMenuItemNotifyTypeEnum)}</span>");
                }

                html.Append($"<span class=\"sidenav-icon icon {node.Item.ImageClass}\"></span>");
                html.Append($"<span class=\"sidenav-label\">{node.Item.Caption}</span>");
                html.Append("</a>");
                html.Append("</li>");
            }
            else // Parent node
            {
                html.Append("<li class=\"sidenav-item has-subnav\">");
                html.Append($"<a href=\"{ResolveUrl(node.Item.Url)}\" aria-haspopup=\"true\">");
                if (IsItemotifyEnabled(node.Item))
                {
                    html.Append($"<span class=\"sidenav-badge badge badge-danger\">{GetMenuItemNotifyTypeName(node.Item.GetMenuItemNotifyTypeEnum)}</span>");
                }

                html.Append($"<span class=\"sidenav-icon icon {node.Item.ImageClass}\"></span>");
                html.Append($"<span class=\"sidenav-label\">{node.Item.Caption}</span>");
                html.Append("</a>");

                if (node.Children.Any())
                {
                    html.Append("<ul class=\"sidenav-subnav collapse\">");
                    html.Append($"<li class=\"sidenav-subheading\">{node.Item.Caption}</li>");
                    // children in order
                    foreach (var child in node.Children.OrderBy(c => c.Item.Order))
                    {
                        html.Append(RenderNavbarNode(child));
                    }
                    html.Append("</ul>");
                }
                html.Append("</li>");
            }
            return html.ToString();
        }


        protected void ManageAnitForgery()
        {
            // An existing cookie is reused only if it parses as a GUID. Otherwise a new
            // 32-hex-digit token is issued in an HttpOnly cookie, marked Secure only when forms
            // auth requires SSL and the request is HTTPS.
            if (Request.Cookies[AntiXsrfTokenKey] != null && Guid.TryParse(Request.Cookies[AntiXsrfTokenKey].Value, out Guid guid))
            {
                _antiXsrfTokenValue = Request.Cookies[AntiXsrfTokenKey].Value;
                // Setting ViewStateUserKey binds the page's view state to this token, so view
                // state produced under another token fails validation.
                Page.ViewStateUserKey = _antiXsrfTokenValue;
            }
            else
            {
                _antiXsrfTokenValue = Guid.NewGuid().ToString("N");
                Page.ViewStateUserKey = _antiXsrfTokenValue;

                var responseCookie = new HttpCookie(AntiXsrfTokenKey)
                {
                    HttpOnly = true,
                    Value = _antiXsrfTokenValue
                };

                if (FormsAuthentication.RequireSSL && Request.IsSecureConnection)
                    responseCookie.Secure = true;

                Response.Cookies.Set(responseCookie);
            }

            // The check is deferred to PreLoad, which runs after view state has been loaded, so
            // the stored values are there to compare.
            Page.PreLoad += master_Page_PreLoad;
        }

        protected void master_Page_PreLoad(object sender, EventArgs e)
        {
            // On a first GET the token and user name are stored in view state. On postback both
            // must match the current cookie token and signed-in name, with a null name compared as
            // empty, or an exception rejects the request.
            if (!IsPostBack)
            {
                ViewState[AntiXsrfTokenKey] = Page.ViewStateUserKey;
                ViewState[AntiXsrfUserNameKey] = Context.User.Identity.Name ?? StringExtensions.Empty;
            }
            else if ((string)ViewState[AntiXsrfTokenKey] != _antiXsrfTokenValue
                || (string)ViewState[AntiXsrfUserNameKey] != (Context.User.Identity.Name ?? StringExtensions.Empty))
            {
                throw new InvalidOperationException("Validation of Anti-XSRF token failed.");
            }
        }

        protected void Page_Init(object sender, EventArgs e)
        {
            ManageAnitForgery();
        }


        protected void Page_Load(object sender, EventArgs e)
        {
            if (!(Page is BasePage basePage))
                return;

            if (basePage.GetUserSettings == null)
                return;

            _userSettings = basePage.GetUserSettings;

            LoadUserInfo();

            LoadUserAccess();
        }

        protected void LoadUserInfo()
        {
            _userInfo = new TssUserInfo();

            if (_userSettings == null)
                return;

            // Falls back to the configured no-image path when the user has no picture URL.
            var profilePic = StringExtensions.IsNullOrWhiteSpace(_userSettings.UserPicUrl) ? ResolveUrl(CyveNoConfigs.NoImage) : ResolveUrl(_userSettings.UserPicUrl);
            _userInfo = new TssUserInfo
            {
                UserId = _userSettings.UserId,
                Username = _userSettings.Fullname,
                Fullname = _userSettings.Fullname,
                EmailAddress = _userSettings.EmailAddress?.ToLower(),
                ReferenceNumber = _userSettings.ReferenceNumber,
                ProfilePicture = profilePic,
                UserTin = _userSettings.UserTin ?? "N/A",
                UserType = _userSettings.UserType,
                PayerType = _userSettings.PayerType,
                MerchantCode = _userSettings.MerchantCode,
                IsSelfServiceUser = _userSettings.IsSelfServiceUser,
                RevenueOffice = (_userSettings.RevenueOffices.Count > 1) ? 
                                $"{ _userSettings.RevenueOffices.Count} T/Offices" :
                                "N/A"
            };


            // With a reference number, the profile link points to the payer or agent view, passing
            // the number through ToBase64String. Other user types get no profile URL, and a blank
            // reference number uses the configured profile URL.
            if (!StringExtensions.IsNullOrWhiteSpace(_userInfo.ReferenceNumber))
            {
                if (_userInfo.UserType == UserType.Payer)
                {
                    _userInfo.ProfileUrl = $"{PageRedirectionUrl.ViewPayer}/{_userInfo.ReferenceNumber.ToBase64String()}";
                }
                else if (_userInfo.UserType == UserType.Agent)
                {
                    _userInfo.ProfileUrl = $"{PageRedirectionUrl.ViewAgent}/{_userInfo.ReferenceNumber.ToBase64String()}";
                }

            }
            else
            {
                _userInfo.ProfileUrl = $"{CyveNoConfigs.ProfileUrl}";
            }
        }

        protected void LoadUserAccess()
        {
            _navbars = SessionManager.Get<List<Navbar>>("apui");
            // An empty cached list counts as a miss, so a user with no menu items triggers a fresh
            // load and session save on every request.
            if ((_navbars == null) || (_navbars.Any() == false))
            {
                _navbars = EntityManager.GetAppMenu(_userInfo);
                SessionManager.Save("apui", _navbars);
            }
        }

        protected TssUserInfo GetItem => _userInfo;

        public List<Navbar> GetMenuList => _navbars;

        /// <summary>
        /// These properties read _userInfo, so they can only be used after Page_Load has built it.
        /// </summary>
        protected string GetSiteName => _userInfo.IsSelfServiceUser
            ? "Self Service Portal"
            : "CyveNo";

        protected string GetUserInfo => _userInfo.IsSelfServiceUser
        ? $"TIN: {_userInfo.UserTin}"
        : $"Office: {_userInfo.RevenueOffice}";

        protected bool ShowTawkTo => true;

        public bool IsNotAttachBlockUiEvent { get; set; }
        public bool IsNotDevLibrary { get; set; }

        public HtmlForm FormTag => form1;

        protected bool IsItemotifyEnabled(Navbar navbar)
        {
            // A notify type of 0 means no badge is rendered for the item.
            return (int)navbar.GetMenuItemNotifyTypeEnum != 0;
        }

        protected string GetMenuItemNotifyTypeName(MenuItemNotifyTypeEnum itemEnum)
        {
            return itemEnum.ToDisplayName();
        }


        protected bool IsChatEnabled => GalriNoConfigHelper.GetAppSettingValueSafely<bool>("IsChatEnabled");
    }
}
