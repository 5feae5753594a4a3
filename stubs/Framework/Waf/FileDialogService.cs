// Stand-in for the WPF Application Framework's (WAF) file dialog service types: FileType,
// FileDialogResult and IFileDialogService (implemented by the shell).
using System.Collections.Generic;

namespace System.Waf.Applications.Services
{
    /// <summary>
    /// A file type a file dialog offers, e.g. "Plan Guide DAT files" / ".qsosspg".
    /// </summary>
    public class FileType
    {
        #region Fields

        private readonly string FDescription;
        private readonly string FFileExtension;

        #endregion

        public FileType(string aDescription, string aFileExtension)
        {
            FDescription = aDescription;
            FFileExtension = aFileExtension;
        }

        public string Description
        {
            get { return FDescription; }
        }

        public string FileExtension
        {
            get { return FFileExtension; }
        }
    }

    /// <summary>
    /// What a file dialog returns: the chosen file, or nothing when cancelled.
    /// </summary>
    public class FileDialogResult
    {
        #region Fields

        private readonly string FFileName;

        #endregion

        /// <summary>
        /// A cancelled dialog.
        /// </summary>
        public FileDialogResult()
        {
        }

        /// <summary>
        /// A dialog that returned aFileName.
        /// </summary>
        public FileDialogResult(string aFileName)
        {
            FFileName = aFileName;
        }

        public string FileName
        {
            get { return FFileName; }
        }

        /// <summary>
        /// True when a file was chosen.
        /// </summary>
        public bool IsValid
        {
            get { return !string.IsNullOrEmpty(FFileName); }
        }
    }

    /// <summary>
    /// File open/save dialogs (implemented by the shell).
    /// </summary>
    public interface IFileDialogService
    {
        /// <summary>Asks for an existing file to open, starting from aDefaultFileName; returns new FileDialogResult() when cancelled.</summary>
        FileDialogResult ShowOpenFileDialog(IEnumerable<FileType> aFileTypes, FileType aDefaultFileType, string aDefaultFileName);

        /// <summary>Asks for a file name to save to, starting from aDefaultFileName; returns new FileDialogResult() when cancelled.</summary>
        FileDialogResult ShowSaveFileDialog(IEnumerable<FileType> aFileTypes, FileType aDefaultFileType, string aDefaultFileName);
    }
}
