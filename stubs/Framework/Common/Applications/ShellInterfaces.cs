// Stand-in for the suite framework's module and shell service interfaces. The shell program
// implements the services; each member says what an implementation must do.
using System.Waf.Applications;
using Torritix.Tuning.Common.Business.StatusBar;

namespace Torritix.Tuning.Common.Applications.Interfaces
{
    /// <summary>
    /// A module, as the shell drives it.
    /// </summary>
    public interface IModuleController
    {
        /// <summary>Registers the module with the shell (e.g. adds its tab); called once after composition.</summary>
        void Initialize();

        /// <summary>Starts the module after every module was initialized.</summary>
        void Run();

        /// <summary>Returns false (after telling the person why) when the module cannot close now.</summary>
        bool CanClosing();

        /// <summary>Tells the module the application is closing: after CanClosing, before Shutdown.</summary>
        void Closing();

        /// <summary>Releases the module's parts; the last call the module receives.</summary>
        void Shutdown();
    }

    /// <summary>
    /// A module's main service.
    /// </summary>
    public interface IModuleService
    {
        /// <summary>The status bar service the module writes to.</summary>
        IStatusBarNotificationService StatusBarNotificationService { get; }
    }

    /// <summary>
    /// The shell window (implemented by the shell).
    /// </summary>
    public interface IShellService
    {
        /// <summary>The shell's main view: the owner modules pass to message boxes and dialogs.</summary>
        object ShellView { get; }

        /// <summary>The view shown in the shell's content area; a module sets it to its main view when its tab is selected.</summary>
        object ContentView { get; set; }

        /// <summary>Makes aService the status bar the shell shows (progress, total and selected texts) until another is activated.</summary>
        void ActivateStatusBarNotificationService(IStatusBarNotificationService aService);
    }

    /// <summary>
    /// Message boxes (implemented by the shell).
    /// </summary>
    public interface IShowMessageService
    {
        /// <summary>Shows aMessage as an error and returns when the person has seen it.</summary>
        void ShowError(object aOwner, string aMessage);

        /// <summary>Shows aMessage as an error titled aCaption and returns when the person has seen it.</summary>
        void ShowError(object aOwner, string aCaption, string aMessage);

        /// <summary>Shows aMessage as a warning titled aCaption and returns when the person has seen it.</summary>
        void ShowWarning(object aOwner, string aCaption, string aMessage);

        /// <summary>Asks aMessage (titled aCaption) and returns true for yes, false for no.</summary>
        bool ShowYesNoQuestion(object aOwner, string aCaption, string aMessage);
    }

    /// <summary>
    /// Modal dialogs (implemented by the shell).
    /// </summary>
    public interface IDialogService
    {
        /// <summary>Shows the view of aViewModel (a DialogViewModelBase) modally until OK (OpenCloseDataModel.Accept passes) or cancel/close (raising the view's Closing where it has one; WindowCloseResult false); returns WindowCloseResult.</summary>
        bool? ShowDialog(IView aOwner, object aViewModel);
    }

    /// <summary>
    /// The wait cursor (implemented by the shell).
    /// </summary>
    public interface ISynchroniseCursorService
    {
        /// <summary>Shows the wait cursor (aImmediately: without delay); calls may nest.</summary>
        void ShowWaitCursor(bool aImmediately);

        /// <summary>Hides the wait cursor; must tolerate more calls than ShowWaitCursor.</summary>
        void HideWaitCursor();
    }

    /// <summary>
    /// Path checks with the person (implemented by the shell).
    /// </summary>
    public interface IFileHelper
    {
        /// <summary>Checks aPath as aCheck says (see CheckDirectory's values), asking the person (owner aOwner) where it says so; aMessage says what is wrong, else null.</summary>
        PathValidateResult CheckDirectoryAndFileNameInvalid(string aPath, CheckDirectory aCheck, object aOwner, out string aMessage);
    }
}
