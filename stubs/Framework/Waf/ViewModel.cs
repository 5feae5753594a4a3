// Stand-in for the WPF Application Framework's (WAF) ViewModel<TView>: a view model that owns its view
// and becomes the view's DataContext.
using System.Waf.Foundation;

namespace System.Waf.Applications
{
    /// <summary>
    /// Base class of view models. The constructor sets the view's DataContext to the view model.
    /// </summary>
    public abstract class ViewModel<TView> : Model where TView : IView
    {
        #region Fields

        private readonly TView FView;

        #endregion

        #region Ctor

        protected ViewModel(TView aView)
        {
            if (aView == null)
            {
                throw new ArgumentNullException("aView");
            }
            FView = aView;
            FView.DataContext = this;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The view, as an object, for placing it in a content area.
        /// </summary>
        public object View
        {
            get { return FView; }
        }

        /// <summary>
        /// The view with its own type, for the derived view model.
        /// </summary>
        protected TView ViewCore
        {
            get { return FView; }
        }

        #endregion
    }
}
