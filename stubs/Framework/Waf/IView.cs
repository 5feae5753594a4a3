// Stand-in for the WPF Application Framework's (WAF) IView: what a view model sees of its view.
namespace System.Waf.Applications
{
    /// <summary>
    /// A view. Its DataContext is the view model bound to it.
    /// </summary>
    public interface IView
    {
        /// <summary>
        /// The object the view binds to; ViewModel sets it to itself.
        /// </summary>
        object DataContext { get; set; }
    }
}
