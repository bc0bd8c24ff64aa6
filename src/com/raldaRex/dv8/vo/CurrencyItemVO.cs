/*
 * A store item for currency or for a bundle, linked to a store IAPProduct. An item is a bundle
 * when bundleItems is non-null and non-empty. Bundle lookups read that map; a plain item answers
 * only for its own type and quantity.
 */
namespace com.raldaRex.dv8.vo
{
    using System;
    using Sfs2X.Entities.Data;
    using Prime31;
    using System.Collections.Generic;

    public class CurrencyItemVO : VOBase, IVOIn
    {

        // unity-store IAPProduct so we don't have to re-create 
        // the items already setup in the iTunes/Play stores.
        public IAPProduct product;


        public string id;
        public string title;
        public string description;
        public int price;
        public string type;
        public int quantity;
        public bool bestValue;
        public string section;
        public string platform;
        public string sku;
        public Dictionary<string, object> bundleItems;
        public int availableFrom;
        public int availableDuration;


        public CurrencyItemVO()
        {
        }

        public bool IsBundle()
        {
            return (bundleItems != null && bundleItems.Count > 0);
        }

        /// <summary>
        /// Returns null for non-bundles and for absent keys. The stored value must be a string, or
        /// the cast throws.
        /// </summary>
        public string GetBundleItemId(string name)
        {
            if (IsBundle())
            {
                if (bundleItems.ContainsKey(name))
                {
                    return (string)bundleItems[name];
                }
            }
            return null;

        }

        /// <summary>
        /// Removes every space, then splits on commas; for example, "a, b,c" gives ["a","b","c"].
        /// An empty value gives one empty entry.
        /// </summary>
        public string[] GetBundleItemIds(string name)
        {
            if (IsBundle())
            {
                if (bundleItems.ContainsKey(name))
                {
                    string ss = (string)bundleItems[name];
                    string changedString = ss.Replace(" ", string.Empty);
                    return changedString.Split(',');
                }
            }
            return null;
        }

        /// <summary>
        /// For a bundle, returns the boxed int stored under resource, or 0 if the key is absent;
        /// any other stored type makes the cast throw. For a plain item, returns quantity only when
        /// type equals resource, and 0 otherwise.
        /// </summary>
        public int GetResource(string resource)
        {
            if (IsBundle())
            {
                if (bundleItems.ContainsKey(resource))
                {
                    return (int)bundleItems[resource];
                }
                return 0;
            }
            else
            {
                if (this.type == resource)
                {
                    return this.quantity;
                }
                return 0;
            }
        }

    }
}
