// Stand-in for the suite framework's path check kinds and results, used with IFileHelper.
namespace Torritix.Tuning.Common.Applications
{
    /// <summary>
    /// How IFileHelper.CheckDirectoryAndFileNameInvalid checks a path, and what it answers.
    /// </summary>
    public enum CheckDirectory
    {
        /// <summary>A file to write: Invalid (bad folder or name); an existing file asks yes/no to replace it (no → Invalid); else Continue.</summary>
        FileIsAvailable,

        /// <summary>A file to read: FileNotExists, InvalidPath (bad or missing folder) or InvalidFileName; else Valid.</summary>
        CheckDirectoryOnly,

        /// <summary>A file to write into an existing folder: InvalidPath (bad or missing folder) or InvalidFileName; else Valid.</summary>
        CheckDirectoryAndDirectoryMustExisted,

        /// <summary>A file to write: Error with the message when the folder or name is bad; else Success.</summary>
        Error
    }

    /// <summary>
    /// The answer of IFileHelper.CheckDirectoryAndFileNameInvalid.
    /// </summary>
    public enum PathValidateResult
    {
        Valid,
        Continue,
        Success,
        Invalid,
        InvalidPath,
        InvalidFileName,
        FileNotExists,
        Error,
        Warning,
        Fail
    }
}
