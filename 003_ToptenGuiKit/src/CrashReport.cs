using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using Topten.GuiKit.Interop;

namespace Topten.GuiKit
{
    /// <summary>
    /// A <see cref="CrashReport"/> encapsulates all the crash info in a zip file.
    /// </summary>
    public class CrashReport
    {
        /// <summary>
        /// Initializes a new <see cref="CrashReport"/>
        /// </summary>
        public CrashReport()
        {
        }

        /// <summary>
        /// Helper to construct a temporary filename.
        /// </summary>
        /// <param name="folder">The folder for the file</param>
        /// <param name="baseName">A base name of the file</param>
        /// <returns>A temporary file name.</returns>
        public static string MakeFileName(string folder, string baseName)
        {
            var tempFolder = folder;
            // The Unix-millisecond suffix keeps names apart. Example:
            // "CrashReport-1700000000000.zip".
            return Path.Combine(tempFolder, $"{baseName}-{DateTimeOffset.Now.ToUnixTimeMilliseconds()}.zip");
        }

        /// <summary>
        /// Gets a temporary filename used to store the crash report.
        /// </summary>
        public string FileName { get; set; }

        private void ResolveFileName()
        {
            // The name is fixed on first use, so later updates reopen the same zip.
            FileName ??= MakeFileName(Path.GetTempPath(), "CrashReport");
        }

        int _updateDepth;
        ZipArchive _zip;
        bool _zipFileCreated;

        /// <summary>
        /// Begins an update of the crash report zip file.
        /// </summary>
        /// <remarks>
        /// Making multiple calls to BeginUpdate/EndUpdate is more efficients 
        /// than doing single file updates.
        /// </remarks>
        public void BeginUpdate()
        {
            _updateDepth++;
            if (_updateDepth == 1)
            {
                // Open the zip archive for update
                ResolveFileName();
                // Create is used on the first open and Update on every open after it; opening in
                // Create mode again would overwrite the earlier entries.
                _zip = ZipFile.Open(FileName, _zipFileCreated ? ZipArchiveMode.Update : ZipArchiveMode.Create);
                _zipFileCreated = true;
            }
        }

        /// <summary>
        /// Closes the crash report zip file after updating.
        /// </summary>
        public void EndUpdate()
        {
            if (_updateDepth == 0)
            {
                throw new InvalidOperationException("Unbalaned Start/EndUpdate()");
            }

            // Only the outermost EndUpdate closes the archive, and closing is what flushes the
            // entries to disk.
            if (_updateDepth == 1)
            {
                // Close the zip archive
                _zip?.Dispose();
                _zip = null;
            }

            _updateDepth--;
        }

        /// <summary>
        /// Adds a file to the crash report zip file.
        /// </summary>
        /// <param name="filename">The file to be added</param>
        /// <param name="zipFileName">It's name in the zip file</param>
        /// <remarks>
        /// Only use this function if the file exists... silently ignored
        /// if the file doesn't exist
        /// </remarks>
        public void AddFile(string filename, string zipFileName = null)
        {
            if (_zip == null)
            {
                throw new InvalidOperationException("No update operation started");
            }

            if (File.Exists(filename))
            {
                // Entry names are not checked for duplicates, so adding the same name twice gives
                // two entries.
                _zip.CreateEntryFromFile(filename, zipFileName ?? Path.GetFileName(filename));
            }
        }

        /// <summary>
        /// Adds a crash dump to the crash report.
        /// </summary>
        /// <param name="crashDump">The crash dump</param>
        public void AddCrashDump(CrashDump crashDump, string zipFileName = null)
        {
            _crashDump = crashDump;
            // The dump is remembered even when its file does not exist and no entry is added.
            AddFile(crashDump.CrashDumpFile, zipFileName);  
        }

        /// <summary>
        /// The crash dump attached to this report.
        /// </summary>
        public CrashDump CrashDump => _crashDump;

        /// <summary>
        /// Adds binary date to the crash report
        /// </summary>
        /// <param name="zipFileName">The name of the data in the zip file</param>
        /// <param name="content">The data</param>
        public void AddData(string zipFileName, byte[] content)
        {
            if (_zip == null)
            {
                throw new InvalidOperationException("No update operation started");
            }

            using (var stream = _zip.CreateEntry(zipFileName).Open())
            {
                stream.Write(content);
            }
        }

        /// <summary>
        /// Adds a text file to the crash report.
        /// </summary>
        /// <param name="zipFileName">The name of the file in the zip</param>
        /// <param name="content">The contents of the file</param>
        public void AddTextFile(string zipFileName, string content)
        {
            AddData(zipFileName, System.Text.Encoding.UTF8.GetBytes(content));
        }

        /// <summary>
        /// Uploads a <see cref="CrashReport"/> to the appropriate place.
        /// </summary>
        /// <param name="postUrl">The URL to post to</param>
        /// <remarks>
        /// This is a synchronous function, so feel free to spin up a 
        /// separate thread to call it.
        /// </remarks>
        public void Upload(string postUrl)
        {
            if (_zip != null)
            {
                // The zip is complete on disk only after the outermost EndUpdate has disposed it.
                throw new InvalidOperationException("Update operation must be closed before upload");
            }

            using var wc = new WebClient();
            var response = wc.UploadFile(postUrl, FileName);
            // The server must reply with the body "OK" (surrounding whitespace allowed); any other
            // reply counts as a failure.
            if (System.Text.Encoding.UTF8.GetString(response).Trim() != "OK")
            {
                throw new InvalidOperationException("Unexpected response from server");
            }
        }

        /// <summary>
        /// Delete a <see cref="CrashReport"/>
        /// </summary>
        public void Delete()
        {
            if (FileName == null)
            {
                return;
            }

            try
            {
                // Unwinds any open nesting so the archive is closed before the file is deleted.
                while (_zip != null)
                {
                    EndUpdate();
                }

                File.Delete(FileName);
            }
            catch
            {
            }

            // Reset even if deletion failed, so the next update starts a new file.
            FileName = null;
        }

        CrashDump _crashDump;
    }
}
