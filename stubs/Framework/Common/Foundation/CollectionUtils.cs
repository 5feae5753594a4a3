// Stand-in for the suite framework's collection and property-name helpers.
using System;
using System.Collections;
using System.Linq.Expressions;
using System.Waf.Foundation;

namespace Torritix.Tuning.Common.Foundation.Utils
{
    /// <summary>
    /// Collection helpers.
    /// </summary>
    public static class CollectionUtils
    {
        /// <summary>
        /// True when aItems is not null and has at least one element (a string: at least one char).
        /// </summary>
        public static bool HasElement(this IEnumerable aItems)
        {
            if (aItems == null)
            {
                return false;
            }

            ICollection lCollection = aItems as ICollection;
            if (lCollection != null)
            {
                return lCollection.Count > 0;
            }

            IEnumerator lEnumerator = aItems.GetEnumerator();
            try
            {
                return lEnumerator.MoveNext();
            }
            finally
            {
                IDisposable lDisposable = lEnumerator as IDisposable;
                if (lDisposable != null)
                {
                    lDisposable.Dispose();
                }
            }
        }
    }

    /// <summary>
    /// General helpers.
    /// </summary>
    public static class CommonUtils
    {
        /// <summary>
        /// The name of the property a lambda such as () => Service.SelectedTabItem reads.
        /// </summary>
        public static string GetPropertyName<T>(Expression<Func<T>> aPropertyExpression)
        {
            return Model.PropertyName(aPropertyExpression);
        }
    }
}
