/*
 * Creates an EntityManager for one merchant and offers static lookups that each open their own
 * short-lived context. Each constructor creates the data context and loads the merchant by code or
 * by id, filling _merchant and _merchantCode, which the other partial files use to scope queries.
 * The static members resolve a merchant code from a host name, check or list active merchants, and
 * build a user's menu from stored grants. When the user has no grants, the menu falls back to the
 * role menu from TransactionQuery.NavbarIems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalriNo;
using GalriNo.Utilities;
using CyveNo.Core.Domain;
using CyveNo.Core.Sms;

namespace CyveNo.Data.Entity
{
    public partial class EntityManager : DisposableObject
    {
        private readonly ISmsmanager _smsmanager = new SmsService(new AuthMessageSender());

        /// <summary>
        /// _merchant is null when no merchant has this code; SingleOrDefault throws if more than
        /// one does.
        /// </summary>
        public EntityManager(string merchantCode)
        {
            _merchantCode = merchantCode;
            _context = new CyveNoSuiteDataContext();
            _merchant = _context.Merchants.SingleOrDefault(x => x.MerchantCode == merchantCode);
        }

        /// <summary>
        /// _merchantCode stays null when the id matches no merchant.
        /// </summary>
        public EntityManager(int merchantId)
        {
            _context = new CyveNoSuiteDataContext();
            _merchant = _context.Merchants.SingleOrDefault(x => x.MerchantId == merchantId);
            _merchantCode = _merchant?.MerchantCode;
        }

        public Merchant GetMerchant => _merchant;

        public static string GetMerchantCode(string domainName)
        {
            if (string.IsNullOrWhiteSpace(domainName))
                return null;

            using (var context = DataContextHelper.CurrentContext)
            {
                // Both sides are compared lower-cased after trimming the input, so a host name
                // with stray spaces or capitals still matches. Only active merchants count.
                var hostName = domainName.Trim().ToLower();
                return context.MerchantSettings
                    .Where(x => x.HostName != null && x.HostName.ToLower() == hostName && x.Merchant.IsActive)
                    .Select(x => x.Merchant.MerchantCode)
                    .FirstOrDefault();
            }
        }

        public static bool IsMerchantValid(string merchantCode)
        {
            if (string.IsNullOrWhiteSpace(merchantCode))
                return false;

            using (var context = DataContextHelper.CurrentContext)
            {
                return context.Merchants.Any(x => x.MerchantCode == merchantCode && x.IsActive);
            }
        }

        public static List<NameValue> GetMerchants()
        {
            using (var context = DataContextHelper.CurrentContext)
            {
                return context.Merchants.Where(x => x.IsActive)
                    .OrderBy(x => x.MerchantId)
                    .Select(x => new NameValue
                    {
                        Name = x.MerchantName,
                        Value = x.MerchantCode
                    }).ToList();
            }
        }

        public static List<Navbar> GetAppMenu(TssUserInfo userInfo)
        {
            // A null user or a zero user id returns an empty menu without a database call.
            if (userInfo == null || userInfo.UserId == 0)
                return new List<Navbar>();

            using (var context = DataContextHelper.CurrentContext)
            {
                var granted = context.PlatformAppUserMenus
                    .Where(x => x.UserId == userInfo.UserId && x.PlatformUser.Merchant.MerchantCode == userInfo.MerchantCode
                                && x.PlatformAppMenuItem.IsActive && x.PlatformAppMenuItem.PlatformAppMenuCategory.IsActive)
                    .Select(x => x.PlatformAppMenuItem);

                // a granted item shows under its parent, so the parents of granted items come along
                var parentIds = granted.Where(x => x.ParentMenuItemId != null).Select(x => x.ParentMenuItemId.Value);
                // Granted items plus their parent items are selected. granted and parentIds are
                // still IQueryables, so they compose into this one SQL query.
                var menuItems = context.PlatformAppMenuItems
                    .Where(x => x.IsActive && (granted.Any(g => g.MenuItemId == x.MenuItemId) || parentIds.Contains(x.MenuItemId)))
                    .Select(x => new Navbar
                    {
                        Id = x.MenuItemId,
                        Caption = x.Caption,
                        Url = x.Url,
                        Status = x.IsActive,
                        Order = x.Order,
                        ImageClass = x.ImgClass,
                        IsParent = x.IsParent,
                        ParentId = x.ParentMenuItemId ?? 0,
                        CategoryId = x.MenuCategoryId,
                        CategoryName = x.PlatformAppMenuCategory.MenuCategoryName,
                        PayerType = x.MenuItemFilter == (int)MenuItemFilterTypeEnum.PayerType ? x.MenuItemFilterId ?? 0 : 0,
                        ItemNotifyType = x.ItemNotifyType
                    })
                    .OrderBy(x => x.Order)
                    .ToList();

                // An empty result falls through to the role menu below, after the context is
                // disposed.
                if (menuItems.Any())
                    return menuItems;
            }

            // no grant recorded for the user: the menu of the user's role
            var roleId = ((int)userInfo.UserType).ToString();
            // An entry whose UserRole is "0" matches every user; otherwise UserRole lists role
            // numbers separated by commas, so "1,3" matches user types 1 and 3.
            return TransactionQuery.NavbarIems()
                .Where(x => x.UserRole == "0" || x.UserRole.Split(',').Contains(roleId))
                .OrderBy(x => x.Order)
                .ToList();
        }
    }
}
