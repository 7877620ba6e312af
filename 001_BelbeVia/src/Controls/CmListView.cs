/*
 * Extends ListView with a caching-strategy constructor and a public scroll-to-top handler.
 */
using System;
using Xamarin.Forms;

namespace BelbeVia.Controls
{
    public class CmListView : ListView
    {
        public EventHandler ScrollToTop;

        /// <summary>
        /// The caching strategy is forwarded because ListView only accepts it through its
        /// constructor.
        /// </summary>
        public CmListView(ListViewCachingStrategy strategy) : base(strategy)
        {
        }
    }
}
