// Stand-in for the WPF Application Framework's (WAF) Controller: the base of controllers, with the
// (weak) event listener helpers. The stand-in subscribes and unsubscribes plainly.
using System.Collections.Specialized;
using System.ComponentModel;

namespace System.Waf.Applications
{
    /// <summary>
    /// Base class of controllers.
    /// </summary>
    public abstract class Controller
    {
        #region Listeners

        /// <summary>
        /// Listens to aSource's PropertyChanged.
        /// </summary>
        protected void AddWeakEventListener(INotifyPropertyChanged aSource, PropertyChangedEventHandler aHandler)
        {
            if (aSource == null)
            {
                throw new ArgumentNullException("aSource");
            }
            aSource.PropertyChanged += aHandler;
        }

        /// <summary>
        /// Stops listening to aSource's PropertyChanged with aHandler.
        /// </summary>
        protected void RemoveWeakEventListener(INotifyPropertyChanged aSource, PropertyChangedEventHandler aHandler)
        {
            if (aSource == null)
            {
                throw new ArgumentNullException("aSource");
            }
            aSource.PropertyChanged -= aHandler;
        }

        /// <summary>
        /// Listens to aSource's CollectionChanged.
        /// </summary>
        protected void AddWeakEventListener(INotifyCollectionChanged aSource, NotifyCollectionChangedEventHandler aHandler)
        {
            if (aSource == null)
            {
                throw new ArgumentNullException("aSource");
            }
            aSource.CollectionChanged += aHandler;
        }

        /// <summary>
        /// Stops listening to aSource's CollectionChanged with aHandler.
        /// </summary>
        protected void RemoveWeakEventListener(INotifyCollectionChanged aSource, NotifyCollectionChangedEventHandler aHandler)
        {
            if (aSource == null)
            {
                throw new ArgumentNullException("aSource");
            }
            aSource.CollectionChanged -= aHandler;
        }

        #endregion
    }
}
