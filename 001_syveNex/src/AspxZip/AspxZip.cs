/*
 * Serves a login-protected web page that zips a server folder into an archive and extracts an
 * archive into a server folder, using the SharpZipLib stream classes. Three link buttons switch
 * which of three panels is visible and restyle themselves to mark the active one. Page_Load stamps
 * the request's start time before any click handler runs, and each handler measures elapsed time,
 * sizes and file counts in page fields to build its status message. Because ASP.NET builds a new
 * page object for every request, those fields start at zero each time. Zipping writes through the
 * shared field s, which ZipSetup receives while the stream is open; extracting runs through
 * DeCompress.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Zip.Compression;

namespace AspxZip
{
    public partial class AspxZip : System.Web.UI.Page
    {
        /// <summary>
        /// Backing fields for the page's controls, reached through the protected properties below.
        /// </summary>
        private LinkButton _btnPanelAbout;
        private LinkButton _btnPanelUnzip;
        private LinkButton _btnPanelZip;
        private Button _btnUnzip;
        private Button _btnZipFiles;
        private CheckBox _chkUnzipOverwrite;
        private CheckBox _chkZipOverwrite;
        private CompareValidator _cmpCrmValidator;
        private CompareValidator _cmpValidator;
        private HyperLink _hldotNez;
        private HyperLink _hlSite;
        private Label _lblAppName;
        private Label _lblCmprsLvl;
        private Label _lblCompressStatus;
        private Label _lblDecompressStatus;
        private DropDownList _lstCmprLevel;
        private Panel _panelAbout;
        private Panel _panelUnzip;
        private Panel _panelZip;
        private RequiredFieldValidator _rfArchivePath;
        private RequiredFieldValidator _rfExtractDir;
        private RequiredFieldValidator _rfvPath;
        private TextBox _txtArchivePath;
        private TextBox _txtCfmPassword;
        private TextBox _txtExtractDir;
        private TextBox _txtExtractPassword;
        private TextBox _txtPassword;
        private TextBox _txtSrcDir;
        private TextBox _txtZippedAs;

        /// <summary>
        /// Request timing: dtStart is set in Page_Load and dtEnd when an operation ends, so their
        /// difference spans the whole request up to that point.
        /// </summary>
        DateTime dtStart, dtEnd;
        /// <summary>
        /// Directory and file counts reported in the zip status message.
        /// </summary>
        int totalZippedDirs, totalZippedFiles;
        /// <summary>
        /// Byte totals are summed during an operation, then converted in place to rounded kilobytes
        /// before being shown.
        /// </summary>
        int basePathLength, totalExtracted, TotalSourceSize, TotalCompressedSize;
        /// <summary>
        /// Created once per page object, in the constructor.
        /// </summary>
        Crc32 crc32;
        ZipEntry entry;
        FileStream TgtFileStream;
        /// <summary>
        /// Zip output stream shared between BtnZipFiles_Click and ZipSetup; it is open only while
        /// an archive is being written.
        /// </summary>
        ZipOutputStream s;
        String extractMsg;
        String outputText;
        /// <summary>
        /// Physical path of the archive for the current operation.
        /// </summary>
        String archivePath;

        /// <summary>
        /// Page_Load is hooked up here, so it runs on every request, postbacks included.
        /// </summary>
        public AspxZip()
        { 
            Load += new System.EventHandler(this.Page_Load);
            crc32 = new Crc32();
        }

        /// <summary>
        /// When a new control is assigned, the setter moves the Click handler from the old control
        /// to the new one, so exactly one subscription follows the current control; btnPanelUnzip,
        /// btnPanelZip and btnUnzip use the same pattern.
        /// </summary>
        protected virtual LinkButton btnPanelAbout
        {
            set
            {
                if (_btnPanelAbout != null)
                {
                    _btnPanelAbout.Click -= new EventHandler(btnPanelAbout_Click);
                }
                _btnPanelAbout = value;
                if (_btnPanelAbout != null)
                {
                    _btnPanelAbout.Click += new EventHandler(btnPanelAbout_Click);
                }
            }
            get
            {
                return _btnPanelAbout;
            }
        }
        
        protected virtual LinkButton btnPanelUnzip
        {
            set
            {
                if (_btnPanelUnzip != null)
                {
                    _btnPanelUnzip.Click -= new EventHandler(btnPanelUnzip_Click);
                }
                _btnPanelUnzip = value;
                if (_btnPanelUnzip != null)
                {
                    _btnPanelUnzip.Click += new EventHandler(btnPanelUnzip_Click);
                }
            }
            get
            {
                return _btnPanelUnzip;
            }
        }
        
        protected virtual LinkButton btnPanelZip
        {
            set
            {
                if (_btnPanelZip != null)
                {
                    _btnPanelZip.Click -= new EventHandler(btnPanelZip_Click);
                }
                _btnPanelZip = value;
                if (_btnPanelZip != null)
                {
                    _btnPanelZip.Click += new EventHandler(btnPanelZip_Click);
                }
            }
            get
            {
                return _btnPanelZip;
            }
        }
        
        protected virtual Button btnUnzip
        {
            set
            {
                if (_btnUnzip != null)
                {
                    _btnUnzip.Click -= new EventHandler(btnUnzip_Click);
                }
                _btnUnzip = value;
                if (_btnUnzip != null)
                {
                    _btnUnzip.Click += new EventHandler(btnUnzip_Click);
                }
            }
            get
            {
                return _btnUnzip;
            }
        }
        
        /// <summary>
        /// This setter and the ones after it only store the control and attach no event handler.
        /// </summary>
        protected virtual Button btnZipFiles
        {
            set
            {
                _btnZipFiles = value;
            }
            get
            {
                return _btnZipFiles;
            }
        }
        
        protected virtual CheckBox chkUnzipOverwrite
        {
            set
            {
                _chkUnzipOverwrite = value;
            }
            get
            {
                return _chkUnzipOverwrite;
            }
        }
        
        protected virtual CheckBox chkZipOverwrite
        {
            set
            {
                _chkZipOverwrite = value;
            }
            get
            {
                return _chkZipOverwrite;
            }
        }
        
        protected virtual CompareValidator cmpCrmValidator
        {
            set
            {
                _cmpCrmValidator = value;
            }
            get
            {
                return _cmpCrmValidator;
            }
        }
        
        protected virtual CompareValidator cmpValidator
        {
            set
            {
                _cmpValidator = value;
            }
            get
            {
                return _cmpValidator;
            }
        }
        
        protected virtual HyperLink hldotNez
        {
            set
            {
                _hldotNez = value;
            }
            get
            {
                return _hldotNez;
            }
        }
        
        protected virtual HyperLink hlSite
        {
            set
            {
                _hlSite = value;
            }
            get
            {
                return _hlSite;
            }
        }
        
        protected virtual Label lblAppName
        {
            set
            {
                _lblAppName = value;
            }
            get
            {
                return _lblAppName;
            }
        }
        
        protected virtual Label lblCmprsLvl
        {
            set
            {
                _lblCmprsLvl = value;
            }
            get
            {
                return _lblCmprsLvl;
            }
        }
        
        protected virtual Label lblCompressStatus
        {
            set
            {
                _lblCompressStatus = value;
            }
            get
            {
                return _lblCompressStatus;
            }
        }
        
        protected virtual Label lblDecompressStatus
        {
            set
            {
                _lblDecompressStatus = value;
            }
            get
            {
                return _lblDecompressStatus;
            }
        }
        
        protected virtual DropDownList lstCmprLevel
        {
            set
            {
                _lstCmprLevel = value;
            }
            get
            {
                return _lstCmprLevel;
            }
        }
        
        protected virtual Panel panelAbout
        {
            set
            {
                _panelAbout = value;
            }
            get
            {
                return _panelAbout;
            }
        }
        
        protected virtual Panel panelUnzip
        {
            set
            {
                _panelUnzip = value;
            }
            get
            {
                return _panelUnzip;
            }
        }
        
        protected virtual Panel panelZip
        {
            set
            {
                _panelZip = value;
            }
            get
            {
                return _panelZip;
            }
        }
        
        protected virtual RequiredFieldValidator rfArchivePath
        {
            set
            {
                _rfArchivePath = value;
            }
            get
            {
                return _rfArchivePath;
            }
        }
        
        protected virtual RequiredFieldValidator rfExtractDir
        {
            set
            {
                _rfExtractDir = value;
            }
            get
            {
                return _rfExtractDir;
            }
        }
        
        protected virtual RequiredFieldValidator rfvPath
        {
            set
            {
                _rfvPath = value;
            }
            get
            {
                return _rfvPath;
            }
        }
        
        protected virtual TextBox txtArchivePath
        {
            set
            {
                _txtArchivePath = value;
            }
            get
            {
                return _txtArchivePath;
            }
        }
        
        protected virtual TextBox txtCfmPassword
        {
            set
            {
                _txtCfmPassword = value;
            }
            get
            {
                return _txtCfmPassword;
            }
        }
        
        protected virtual TextBox txtExtractDir
        {
            set
            {
                _txtExtractDir = value;
            }
            get
            {
                return _txtExtractDir;
            }
        }
        
        protected virtual TextBox txtExtractPassword
        {
            set
            {
                _txtExtractPassword = value;
            }
            get
            {
                return _txtExtractPassword;
            }
        }
        
        protected virtual TextBox txtPassword
        {
            set
            {
                _txtPassword = value;
            }
            get
            {
                return _txtPassword;
            }
        }
        
        protected virtual TextBox txtSrcDir
        {
            set
            {
                _txtSrcDir = value;
            }
            get
            {
                return _txtSrcDir;
            }
        }
        
        protected virtual TextBox txtZippedAs
        {
            set
            {
                _txtZippedAs = value;
            }
            get
            {
                return _txtZippedAs;
            }
        }

    private void Page_Load(object sender, System.EventArgs e)
    {
        // Set on every request before the postback check, so the click handlers that follow can
        // time from here.
        dtStart = DateTime.Now;
        dtEnd = DateTime.Now;

        // On a postback, controls keep their text from view state, so the first-load setup below
        // is skipped.
        if (Page.IsPostBack)
        {
            return;
        }

        outputText = "Ready to zip.";
        lblCompressStatus.Text = outputText;

        hlSite.NavigateUrl = "http://www.site.example/";
        hlSite.Text = "www.site.example";
        hldotNez.Text = "www.site.example";
        hldotNez.NavigateUrl = "http://www.site.example/";
    }

/// <summary>
/// Shows only the About panel and restyles the tabs: the active one gets white text on blue with a
/// red border, and the others get blue text on white with black borders.
/// </summary>
public void btnPanelAbout_Click (Object sender, EventArgs e) 
    {
        panelZip.Visible = false;
        panelUnzip.Visible = false;
        panelAbout.Visible = true;

        btnPanelZip.ForeColor = System.Drawing.Color.Blue;
        btnPanelUnzip.ForeColor = System.Drawing.Color.Blue;
        btnPanelAbout.ForeColor = System.Drawing.Color.White;

        btnPanelZip.BackColor = System.Drawing.Color.White;
        btnPanelUnzip.BackColor = System.Drawing.Color.White;
        btnPanelAbout.BackColor = System.Drawing.Color.Blue;

        btnPanelZip.BorderColor = System.Drawing.Color.Black;
        btnPanelUnzip.BorderColor = System.Drawing.Color.Black;
        btnPanelAbout.BorderColor = System.Drawing.Color.Red;
    }

    /// <summary>
    /// Same tab switch for the Unzip panel, which also resets its status label.
    /// </summary>
    public void btnPanelUnzip_Click (Object sender, EventArgs e) 
    {
        panelZip.Visible = false;
        panelUnzip.Visible = true;
        panelAbout.Visible = false;

        btnPanelZip.ForeColor = System.Drawing.Color.Blue;
        btnPanelUnzip.ForeColor = System.Drawing.Color.White;
        btnPanelAbout.ForeColor = System.Drawing.Color.Blue;

        btnPanelZip.BackColor = System.Drawing.Color.White;
        btnPanelUnzip.BackColor = System.Drawing.Color.Blue;
        btnPanelAbout.BackColor = System.Drawing.Color.White;

        btnPanelZip.BorderColor = System.Drawing.Color.Black;
        btnPanelUnzip.BorderColor = System.Drawing.Color.Red;
        btnPanelAbout.BorderColor = System.Drawing.Color.Black;

        outputText = "Ready to unzip.";
        lblDecompressStatus.Text = outputText;
    }

    /// <summary>
    /// Same tab switch for the Zip panel, which also resets its status label.
    /// </summary>
    public void btnPanelZip_Click (Object sender, EventArgs e) 
    {
        panelZip.Visible = true;
        panelUnzip.Visible = false;
        panelAbout.Visible = false;

        btnPanelZip.ForeColor = System.Drawing.Color.White;
        btnPanelUnzip.ForeColor = System.Drawing.Color.Blue;
        btnPanelAbout.ForeColor = System.Drawing.Color.Blue;

        btnPanelZip.BackColor = System.Drawing.Color.Blue;
        btnPanelUnzip.BackColor = System.Drawing.Color.White;
        btnPanelAbout.BackColor = System.Drawing.Color.White;
        
        btnPanelZip.BorderColor = System.Drawing.Color.Red;
        btnPanelUnzip.BorderColor = System.Drawing.Color.Black;
        btnPanelAbout.BorderColor = System.Drawing.Color.Black;

        outputText = "Ready to zip.";
        lblCompressStatus.Text = outputText;
    }

// btnUnzip callback method
    public void btnUnzip_Click (Object sender, EventArgs e) 
    {
        // A request that fails the login check returns without extracting and leaves the status
        // label unchanged.
        if (!Core.CookieAuth.CheckLogin())
        {
            return;
        }
        bool doUnzip = true;
        String TgtPath = "";
        String archivePassword = "";
        int updateInterval;

        // MapPath turns the entered virtual paths into physical paths on the server.
        TgtPath = Server.MapPath(txtExtractDir.Text);
        archivePassword = txtExtractPassword.Text;
        archivePath = Server.MapPath(txtArchivePath.Text);
        
        doUnzip = File.Exists(archivePath);
        if (doUnzip == false)
        {
            lblDecompressStatus.Text = "Archive file not found.";
            return;
        }

        // The archive's size on disk, in bytes, is reported as the compressed size.
        TotalCompressedSize = (int)new FileInfo(archivePath).Length;

        // Extraction goes ahead when the target folder is new or the overwrite box is ticked. Once
        // it goes ahead, DeCompress is told to overwrite existing files and to rebuild subfolders.
        doUnzip = (!Directory.Exists(TgtPath)) || chkUnzipOverwrite.Checked;

        if (doUnzip == true)
        {
            try
            {
                DeCompress(archivePath, TgtPath, archivePassword, true, true);

                // Bytes to rounded kilobytes; for example, 1,536,000 bytes gives 1500.
                TotalSourceSize = (int)Math.Round(TotalSourceSize / 1024.0);

                TotalCompressedSize = (int)Math.Round(TotalCompressedSize / 1024.0);

                dtEnd = DateTime.Now;

                // Milliseconds since the page began loading; at least 1, so the rate below is a number.
                updateInterval = Math.Max(1, (int)(dtEnd - dtStart).TotalMilliseconds);

                // Kilobytes per second; for example, 1500 Kb in 750 ms gives 1500 / 750 * 1000 =
                // 2000.
                int nDeCompRate = (int)Math.Round((double)TotalSourceSize / updateInterval * 1000.0);
                outputText = "Extracted " + archivePath + " to " 
                    + TgtPath + ".  "
                    + totalExtracted.ToString() + " files of "
                    + TotalCompressedSize + " Kb were extracted. "
                    + "Total file size= " + TotalSourceSize + " Kb. Time= "
                    + updateInterval + " milliseconds. "
                    + "Extracted at " + nDeCompRate + " Kb per second";

            }
            catch (Exception ex)
            {
                // Any failure, including one thrown by DeCompress, becomes a status message
                // carrying the exception's message and source.
                outputText = "Extraction error: " + ex.Message.ToString() + "\n" + ex.Source;
            }

            lblDecompressStatus.Text = outputText;
        }
        else
        {
            lblDecompressStatus.Text = "Target directory exists. Check overwrite to extract.";
        }
    }

// zip callback method
    public void BtnZipFiles_Click (Object sender, EventArgs e) 
    {
        // As with unzipping, the page does nothing for a request that fails the login check.
        if (!Core.CookieAuth.CheckLogin())
        {
            return;
        }
        bool doZip = true;

        String par = "";
        String archivePassword = "";
        int updateInterval, compLvl;

        par = Server.MapPath(txtSrcDir.Text);

        archivePassword = txtPassword.Text;

        // The list item's value is parsed as the compression level passed to SetLevel.
        compLvl = Convert.ToInt32(lstCmprLevel.SelectedItem.Value);

        archivePath = txtZippedAs.Text;

        // The source must be an existing folder; otherwise the method stops before any file is
        // created.
        doZip = Directory.Exists(par);
        if (doZip == false)
        {
            lblCompressStatus.Text = @"Path does not exist.";
            return;
        }

        if (archivePath.Length < 1)
        {
            // With no archive name entered, the archive sits beside the source folder; for
            // example, C:\web\docs becomes C:\web\docs.zip.
            archivePath = new DirectoryInfo(par + ".zip").ToString();
        }
        else
        {
            archivePath = Server.MapPath(archivePath);
        }

        // An existing archive is replaced only when the overwrite box is ticked.
        doZip = (!File.Exists(archivePath)) || chkZipOverwrite.Checked;
        if (doZip == false)
        {
            lblCompressStatus.Text = @"Zip file exists. Check overwrite to replace.";
            return;
        }

        // The length of the parent folder's path plus one separator; for example, for C:\web\docs
        // the parent C:\web gives 6 + 1 = 7. Cutting that many characters off a path inside the
        // source leaves a name that starts with docs\.
        basePathLength = Directory.GetParent(par).ToString().Length + 1;

        try
        {
            // File.Create makes a new file or truncates an existing one, so the overwrite check
            // above must come first.
            s = new ZipOutputStream(File.Create(archivePath));

            s.SetLevel(compLvl);

            // With an empty password field, the archive is written without encryption.
            if (archivePassword != null && archivePassword.Length > 0)
            {
                s.Password = archivePassword;
            }

            // Called only after the stream is open, leveled and given its password, since the work
            // goes through the field s.
            ZipSetup(par);

            // The archive is complete on disk only once the stream is finished and closed.
            s.Close();
            // Read after closing, so the length includes the archive's closing records.
            FileInfo fi = new FileInfo(archivePath);

            TotalCompressedSize = (int)fi.Length;

            TotalSourceSize = (int)Math.Round(TotalSourceSize / 1024.0);

            TotalCompressedSize = (int)Math.Round(TotalCompressedSize / 1024.0);

            dtEnd = DateTime.Now;

            // Milliseconds since the page began loading; at least 1, so the rate below is a number.
            updateInterval = Math.Max(1, (int)(dtEnd - dtStart).TotalMilliseconds);

            int nCompRate = (int)Math.Round((double)TotalSourceSize / updateInterval * 1000.0);

            outputText = @"Zip totalDirs: " + totalZippedDirs.ToString() + @".  "
                + @"Zip fileCount: " + totalZippedFiles.ToString() + @".  "
                + @"Total size: " + TotalSourceSize.ToString() + @"Kb.  "
                + @"Zip size: " + TotalCompressedSize.ToString() + @"Kb.  "
                + @"Time: " + updateInterval.ToString() + @"ms.  "                    
                + @"Zipped at: " + nCompRate.ToString() + @"Kb/Sec.";
        }
        catch (Exception ex)
        {                
            // Any failure while writing becomes the status text; the finally block below still
            // shows it.
            outputText = @"Zip error= " + ex.Message.ToString()
                + "\n" + ex.Source;
        }
        finally
        {
            // Runs on success and on failure, so the stream is finished and closed even when
            // ZipSetup throws, and the label always gets outputText.
            if (s != null)
            {
                s.Finish();
                s.Close();
            }
            lblCompressStatus.Text = outputText;
        }
    }

// extract the archive into the target path
    void DeCompress(string zipFilePath, string TgtFilePath, string archivePassword,
        bool overWrite, bool fromSubDirs)
    {
        // An empty target falls back to the process's current directory.
        if (TgtFilePath == null
            || TgtFilePath.Length == 0)
        {
            TgtFilePath = Directory.GetCurrentDirectory();
        }
        // A trailing backslash lets entry paths be appended directly, and it makes targetRoot end
        // in a separator for the containment test below.
        if (TgtFilePath.EndsWith(@"\") == false)
        {
            TgtFilePath = TgtFilePath + @"\";
        }

        // The canonical target folder, used to check that every entry lands inside it.
        string targetRoot = Path.GetFullPath(TgtFilePath);

        ZipInputStream s = null;

        try
        {
            s = new ZipInputStream(File.OpenRead(zipFilePath));

            // A password is applied only when one is given; entries are then decrypted as they are
            // read.
            if (archivePassword != null && archivePassword.Length != 0)
            {
                s.Password = archivePassword;
            }

            // Entries are read in archive order; each loop pass handles one entry and then moves
            // to the next.
            ZipEntry theEntry = s.GetNextEntry();
            while (theEntry != null)
            {
                // Entries the stream cannot decompress are passed over, but totalExtracted still
                // counts them.
                if (s.CanDecompressEntry)
                {

                    string directoryName = "";
                    string fileName = "";
                    fileName = theEntry.Name;
                    if (fromSubDirs == true)
                    {                        
                        if (fileName != null && fileName.Length != 0)
                        {
                            // The entry's folder part with a trailing backslash; for an entry at
                            // the archive root this is just a lone backslash.
                            directoryName = Path.GetDirectoryName(fileName) + @"\";
                        }

                    }
                    // Empty for folder entries, so those create a folder but no file.
                    string fileLongName = Path.GetFileName(fileName);

                    // An entry whose folder is rooted, or whose resolved folder falls outside
                    // targetRoot, is neither created nor written. For example, with target
                    // C:\out\, the entry ..\x\a.txt resolves to C:\x\ and is skipped, and
                    // C:\outer\ is rejected because it does not begin with C:\out\ including the
                    // separator.
                    bool insideTarget = !Path.IsPathRooted(directoryName.TrimEnd('\\'));
                    if (insideTarget)
                    {
                        string entryDir = Path.GetFullPath(TgtFilePath + directoryName);
                        if (entryDir.EndsWith(@"\") == false)
                        {
                            entryDir = entryDir + @"\";
                        }
                        // Compared without regard to case, matching how Windows treats paths.
                        insideTarget = entryDir.StartsWith(targetRoot, StringComparison.OrdinalIgnoreCase);
                    }

                    if (insideTarget)
                    {
                        // Creates the entry's whole folder chain and does nothing if it already
                        // exists.
                        Directory.CreateDirectory(TgtFilePath + directoryName);
                    }

                    // create file
                    if (insideTarget && fileLongName != null && fileLongName.Length != 0 
                        && (File.Exists(TgtFilePath + directoryName + fileLongName) == false | overWrite))
                    {
                        // Writes the entry's decompressed bytes, read straight from the input
                        // stream, into a new or truncated file.
                        using (FileStream streamWriter = File.Create(
                            TgtFilePath + directoryName + fileLongName))
                        {
                            int size = 2048;
                            // The loop uses the buffer's full length, so size's starting value is
                            // not used.
                            byte[] aData = new byte[2049];

                            while (true)
                            {
                                // Read returns the entry's decompressed bytes and 0 at the end of
                                // the entry, which ends the loop.
                                size = s.Read(aData, 0, aData.Length);
                                if (size > 0)
                                {
                                    streamWriter.Write(aData, 0, size);
                                    // Counts decompressed bytes actually written, which
                                    // btnUnzip_Click reports as the total file size.
                                    TotalSourceSize += size;
                                }
                                else
                                {
                                    break;
                                }
                            }

                            streamWriter.Close();
                        }
                    }

                }

                theEntry = s.GetNextEntry();
                // Counts every entry the stream returned, whether or not a file was written for
                // it.
                totalExtracted++;

            }// while            
        }
        catch (Exception ex) 
        {
            throw ex;
        }
        finally
        {
            // Closes the archive whether extraction finished or threw.
            if (s != null)
            {
                s.Close();
            }
        }
    }

// zip a single file into a new archive
    private static void CompressFile(string fileToZip, string zippedFile,
        int compressionLevel, int blockSize)
    {
        // A missing source file makes the method return without creating an archive.
        if (!File.Exists(fileToZip))
        {
            return;
        }

        FileStream streamToZip = new FileStream(fileToZip, FileMode.Open, FileAccess.ReadWrite);
        ZipOutputStream zipStream = new ZipOutputStream(File.Create(zippedFile));
        // The single entry always gets this fixed name, whatever the source file is called.
        ZipEntry zipEntry = new ZipEntry("zippedAspxCmsBin.txt");
        zipStream.PutNextEntry(zipEntry);
        zipStream.SetLevel(compressionLevel);

        // The buffer is blockSize + 1 bytes, and every read asks for that many.
        byte[] buffer = new byte[blockSize + 1];
        int size = streamToZip.Read(buffer, 0, buffer.Length);
        zipStream.Write(buffer, 0, size);

        try
        {
            // Keeps reading until the running byte count reaches the file's length; each block
            // read is written as-is into the entry.
            while (size < streamToZip.Length)
            {
                int sizeRead = streamToZip.Read(buffer, 0, buffer.Length);
                zipStream.Write(buffer, 0, sizeRead);
                size += sizeRead;
            }
        }
        catch (Exception ex)
        {
            throw ex;
        }

        zipStream.Finish();
        zipStream.Close();
        streamToZip.Close();
    }
}// end public class AspxZip : System.Web.UI.Page
}
