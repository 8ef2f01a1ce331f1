/*
 * Shows a small status window while a worker thread updates files in the application folder,
 * driven by the mode in Argument. "Check" downloads the update list with wget and sets the exit
 * code to the number of entries needing an update. "Update" downloads the list and the listed
 * files, then applies them. "Resume" applies files already left in UpdateFiles after the updater
 * has replaced itself. In the applying modes, ReadUpdates parses the list and FileVersions.ver,
 * CheckVersions picks new or newer entries, UpdateFiles applies them, and UpdateCurrentVersions
 * rewrites FileVersions.ver from the entries left in the list. Failures drop entries and append to
 * UpdateError.log, and each run ends by removing UpdateFiles, possibly relaunching the parent
 * program and closing the form.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;
using System.Threading;
using System.IO;
using System.Reflection;
using System.Net.Sockets;

namespace Updater
{
    public class Form1 : Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private Label label_Progress;

        /// <summary>
        /// One line of the update list or of FileVersions.ver, filled by ParseArgument from text
        /// shaped "Operation*Filename*Version*Parameter"; any field with no characters stays null.
        /// </summary>
        struct SUpdate
        {
            public string Operation;
            public string Filename;
            public string Parameter;
            /// <summary>
            /// Compared through System.Version in CheckVersions and UpdateCurrentVersions, so it
            /// must parse as a dotted number such as "1.2.0".
            /// </summary>
            public String Version;
        }

        /// <summary>
        /// Kept so UpdateFiles can abort the worker after starting the batch that replaces
        /// Updater.exe.
        /// </summary>
        Thread mUpdateThread;
        /// <summary>
        /// Stays true until the first WriteError of the run, which uses it to delete the previous
        /// log exactly once.
        /// </summary>
        Boolean mUpdateSuccess;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.label_Progress = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label_Progress
            // 
            this.label_Progress.Location = new System.Drawing.Point(12, 9);
            this.label_Progress.Name = "label_Progress";
            this.label_Progress.Size = new System.Drawing.Size(365, 16);
            this.label_Progress.TabIndex = 0;
            this.label_Progress.Text = "Updating client please wait..";
            this.label_Progress.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(389, 34);
            this.ControlBox = false;
            this.Controls.Add(this.label_Progress);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Updater";
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// URL is the download base, UpdateFile the list name appended to it, Argument the mode,
        /// and ParentProc an optional program path, possibly ending in " tray", or null.
        /// </summary>
        public Form1(String URL, String UpdateFile, String Argument, String ParentProc)
        {
            InitializeComponent();
            // Reset before the thread starts so the first error of this run clears the old log.
            mUpdateSuccess = true;
			ThreadStart workInFG = () => RunUpdater(URL, UpdateFile, Argument, ParentProc);
            mUpdateThread = new Thread(workInFG);
 			mUpdateThread.Start(); // Run, run, run!
        }

        private void RunUpdater(String URL, String UpdateFile, String Argument, String ParentProc)
        {
            // Invoke throws until the window handle exists, so the worker polls every 100 ms until
            // the form has been shown.
            do Thread.Sleep(100); while (!IsHandleCreated);
            string tText = "";
            // The label's starting text is read on the UI thread and reused as the prefix of every
            // later status message.
            label_Progress.Invoke(new MethodInvoker(delegate { tText = label_Progress.Text; }));


            if (Argument == "Resume")
            {
                label_Progress.Invoke(new MethodInvoker(delegate { label_Progress.Text = tText + " Resuming file update"; }));
                List<SUpdate> avaiUpdates = new List<SUpdate>();
                List<SUpdate> currUpdates = new List<SUpdate>();
                List<SUpdate> updateList = new List<SUpdate>();
                // Resume downloads nothing; the list and files are expected to be in UpdateFiles
                // from the Update run that restarted the updater.
                ReadUpdates(ref avaiUpdates, ref currUpdates, Application.StartupPath.ToString() + "\\UpdateFiles\\UpdateList.txt",
                    Application.StartupPath.ToString() + "\\FileVersions.ver");
                CheckVersions(avaiUpdates, currUpdates, ref updateList);
                // With Resume true, UpdateFiles skips every entry up to and including Updater.exe,
                // since those were applied before the restart.
                UpdateFiles(true, updateList, ParentProc);
                if (updateList.Count > 0)
                {
                    // The earlier run was aborted before recording versions, so writing the whole
                    // list here also records the entries applied before the restart.
                    UpdateCurrentVersions(currUpdates, updateList, Application.StartupPath.ToString() + "\\FileVersions.ver");
                }

            }
            else if (Argument == "Check")
            {
                this.Invoke(new MethodInvoker(delegate { label_Progress.Text = tText + " Getting file list"; }));
                // "-T 5 -t 3" are wget options for a 5 second timeout and 3 tries; GetUpdateList
                // appends UpdateFile directly after URL, so URL must end where the file name
                // begins.
                if (GetUpdateList("-T 5 -t 3 " + URL, UpdateFile))
                {
                    List<SUpdate> avaiUpdates = new List<SUpdate>();
                    List<SUpdate> currUpdates = new List<SUpdate>();
                    List<SUpdate> updateList = new List<SUpdate>();
                    ReadUpdates(ref avaiUpdates, ref currUpdates, Application.StartupPath.ToString() + "\\UpdateFiles\\UpdateList.txt",
                        Application.StartupPath.ToString() + "\\FileVersions.ver");
                    CheckVersions(avaiUpdates, currUpdates, ref updateList);
                    // The count becomes the process exit code once Application.Run returns; for
                    // example, three new or newer entries give exit code 3, and none gives 0.
                    if (updateList.Count > 0) Environment.ExitCode = updateList.Count;
                    else Environment.ExitCode = 0;
                }
            }
            else if (Argument == "Update")
            {
                Thread.Sleep(2500);
                this.Invoke(new MethodInvoker(delegate { label_Progress.Text = tText + " Getting file list"; }));
                if (GetUpdateList("-T 5 -t 3 " + URL, UpdateFile))
                {
                    List<SUpdate> avaiUpdates = new List<SUpdate>();
                    List<SUpdate> currUpdates = new List<SUpdate>();
                    List<SUpdate> updateList = new List<SUpdate>();
                    ReadUpdates(ref avaiUpdates, ref currUpdates, Application.StartupPath.ToString() + "\\UpdateFiles\\UpdateList.txt",
                        Application.StartupPath.ToString() + "\\FileVersions.ver");
                    CheckVersions(avaiUpdates, currUpdates, ref updateList);
                    this.Invoke(new MethodInvoker(delegate { label_Progress.Text = tText + " Downloading required files"; }));
                    // DownloadFiles removes entries whose file could not be fetched, so
                    // UpdateFiles and the version record only see downloaded entries.
                    DownloadFiles(URL, UpdateFile, ref updateList);
                    this.Invoke(new MethodInvoker(delegate { label_Progress.Text = tText + " Updating files"; }));
                    UpdateFiles(false, updateList, ParentProc);
                    // FileVersions.ver is rewritten only when at least one entry survived
                    // downloading and applying.
                    if (updateList.Count > 0)
                    {
                        UpdateCurrentVersions(currUpdates, updateList, Application.StartupPath.ToString() + "\\FileVersions.ver");
                    }
                }
            }
            this.Invoke(new MethodInvoker(delegate { label_Progress.Text = tText + " Deleting tempory files"; }));
            Thread.Sleep(1000);
            try
            {
                // Recursive delete of the whole working folder, including the list and downloaded
                // files.
                Directory.Delete(Application.StartupPath.ToString() + "\\UpdateFiles", true);
            }
            catch
            {
                WriteError("Failed to remove temporary files");
            }
            if (ParentProc != null)
            {
                // A " tray" suffix means the parent is restarted with the argument "tray"; for
                // example "C:\App\App.exe tray" launches "C:\App\App.exe" with "tray". The path is
                // started only if the file exists.
                if (ParentProc.Contains(" tray"))
                {
                    ParentProc = ParentProc.Replace(" tray", "");
                    if (File.Exists(ParentProc))
                    {
                        Process launch = new Process();
                        launch.StartInfo.FileName = ParentProc;
                        launch.StartInfo.Arguments = "tray";
                        launch.Start();
                    }
                }
                else
                {
                    if (File.Exists(ParentProc))
                    {
                        Process launch = new Process();
                        launch.StartInfo.FileName = ParentProc;
                        launch.Start();
                    }
                }
            }
			// This runs on the worker thread, so Close is marshalled to the UI thread; closing the
			// form ends Application.Run.
			if (this.InvokeRequired)
			{
				this.Invoke(new MethodInvoker(delegate { Close(); }));
			}
			else Close();
        }

        /// <summary>
        /// Returns false only when wget.exe is missing, after showing an error box; otherwise it
        /// waits for wget to finish and returns true whatever wget's result, leaving ReadUpdates to
        /// find whatever was saved.
        /// </summary>
        private Boolean GetUpdateList(String URL, String Argument)
        {
            // The folder must exist before wget writes UpdateList.txt into it with -O.
            Directory.CreateDirectory(Application.StartupPath.ToString() + "\\UpdateFiles");

            if (File.Exists(Application.StartupPath.ToString() + "\\wget\\bin\\wget.exe"))
            {
                Process wgetProcess = new Process();
                wgetProcess.StartInfo.FileName = Application.StartupPath.ToString() + "\\wget\\bin\\wget.exe";
                wgetProcess.StartInfo.Arguments = URL +
                    Argument + " -O \"" + Application.StartupPath.ToString() + "\\UpdateFiles\\UpdateList.txt\"";
                wgetProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                wgetProcess.Start();
                wgetProcess.WaitForExit();
            }
            else
            {
                MessageBox.Show("Unable to download update information - wget missing, please contact your software provider", "aldelio Support updater - Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// One Process object is reused for each download, and only Arguments changes per entry.
        /// Entries marked del, deldir or exec need no file, so only the other operations are
        /// fetched.
        /// </summary>
        private void DownloadFiles(String URL, String Argument, ref List<SUpdate> UpdateList)
        {
            Process wgetProcess = new Process();
            wgetProcess.StartInfo.FileName = Application.StartupPath.ToString() + "\\wget\\bin\\wget.exe";

            for (int c = 0; c < UpdateList.Count; c++)
            {
                if (UpdateList[c].Operation == "del" || UpdateList[c].Operation == "deldir" || UpdateList[c].Operation == "exec")
                {
                    //Don't download
                }
                else
                {
                    try
                    {
                        CreateDirectories(Application.StartupPath.ToString() + "\\UpdateFiles\\", UpdateList[c].Filename);
                        wgetProcess.StartInfo.Arguments = URL +
                            UpdateList[c].Filename.Replace("\\\\", "/").Replace("\\", "/") + " -O \"" + Application.StartupPath.ToString() +
                            "\\UpdateFiles\\" + UpdateList[c].Filename + "\"";
                        wgetProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                        wgetProcess.Start();
                        wgetProcess.WaitForExit();
                        if (File.Exists(Application.StartupPath.ToString() + "\\UpdateFiles\\" + UpdateList[c].Filename))
                        {
                            FileInfo fileInfo = new FileInfo(Application.StartupPath.ToString() + "\\UpdateFiles\\" + UpdateList[c].Filename);
                            // A zero-length result counts as a failed download: the empty file is
                            // deleted and the throw sends control to the catch, as a missing file
                            // does.
                            if (fileInfo.Length == 0)
                            {
                                File.Delete(Application.StartupPath.ToString() + "\\UpdateFiles\\" + UpdateList[c].Filename);
                                throw new System.ArgumentNullException();
                            }
                        }
                        else throw new System.ArgumentNullException();
                    }
                    catch (Exception)
                    {
                        WriteError("Failed to download file: " + UpdateList[c].Filename);
                        // Removing the failed entry shifts the next one into index c, so c is
                        // decremented to avoid skipping it.
                        UpdateList.RemoveAt(c);
                        c--;
                    }
                }
            }
        }

        #region File Parsing
        /// <summary>
        /// Fills avaiUpdates from the downloaded list and currUpdates from FileVersions.ver, one
        /// entry per line. A missing file leaves its list empty.
        /// </summary>
        private void ReadUpdates(ref List<SUpdate> avaiUpdates, ref List<SUpdate> currUpdates, String newUpdatesPath, String currVersionsPath)
        {
            StreamReader fileReader = null;
            StreamReader currReader = null;
            if (File.Exists(newUpdatesPath)) fileReader = new StreamReader(newUpdatesPath);
            if (File.Exists(currVersionsPath)) currReader = new StreamReader(currVersionsPath);
            // SUpdate is a struct, so Add stores a copy and one Temp can be reused. Its fields are
            // reset to null before each line because ParseArgument appends characters with +=.
            SUpdate Temp = new SUpdate();
            if (fileReader != null)
            {
                while (!fileReader.EndOfStream)
                {
                    Temp.Filename = null;
                    Temp.Operation = null;
                    Temp.Parameter = null;
                    Temp.Version = null;
                    ParseArgument(fileReader.ReadLine(), ref Temp.Operation, ref Temp.Filename, ref Temp.Parameter, ref Temp.Version);
                    avaiUpdates.Add(Temp);
                }
                fileReader.Close();
            }
            if (currReader != null)
            {
                while (!currReader.EndOfStream)
                {
                    Temp.Filename = null;
                    Temp.Operation = null;
                    Temp.Parameter = null;
                    Temp.Version = null;
                    ParseArgument(currReader.ReadLine(), ref Temp.Operation, ref Temp.Filename, ref Temp.Parameter, ref Temp.Version);
                    currUpdates.Add(Temp);
                }
                currReader.Close();
            }
        }

        /// <summary>
        /// Adds each available entry that is absent from the installed versions, or whose version
        /// is strictly higher; equal or lower versions are skipped.
        /// </summary>
        private void CheckVersions(List<SUpdate> avaiUpdates, List<SUpdate> currUpdates, ref List<SUpdate> UpdateList)
        {
            for (int c = 0; c < avaiUpdates.Count; c++)
            {
                int c2 = 0;
                // The lookup key is Filename, or Parameter joined to the last path segment when
                // Parameter is set, matching how UpdateCurrentVersions stores such entries. For
                // example, "sub\tool.exe" with Parameter "Tools" gives "Tools\tool.exe".
                if (avaiUpdates[c].Parameter == null) c2 = ExistInCurrUpdates(currUpdates, avaiUpdates[c].Filename);
                else c2 = ExistInCurrUpdates(currUpdates, avaiUpdates[c].Parameter + GetExeName(avaiUpdates[c].Filename));
                if (c2 != -1)
                {
                    if (new Version(avaiUpdates[c].Version) > new Version(currUpdates[c2].Version))
                    {
                        UpdateList.Add(avaiUpdates[c]);
                    }
                }
                else
                {
                    UpdateList.Add(avaiUpdates[c]);
                }
            }
        }

        /// <summary>
        /// Linear search by exact, case-sensitive string equality; returns the first matching
        /// index, or -1 when none matches.
        /// </summary>
        private int ExistInCurrUpdates(List<SUpdate> currUpdates, String Filename)
        {
            for (int c = 0; c < currUpdates.Count; c++)
            {
                if (Filename == currUpdates[c].Filename)
                {
                    return c;
                }
            }
            return -1;
        }

        /// <summary>
        /// Merges the applied entries into a copy of the installed versions, then overwrites the
        /// file at currVersionsPath with the result.
        /// </summary>
        private void UpdateCurrentVersions(List<SUpdate> currUpdates, List<SUpdate> UpdateList, String currVersionsPath)
        {
            List<SUpdate> FileList = new List<SUpdate>();

            for (int c = 0; c < currUpdates.Count; c++) FileList.Add(currUpdates[c]);
            for (int c = 0; c < UpdateList.Count; c++)
            {
                int c2 = 0;
                if (UpdateList[c].Parameter == null) c2 = ExistInCurrUpdates(FileList, UpdateList[c].Filename);
                else c2 = ExistInCurrUpdates(FileList, UpdateList[c].Parameter + GetExeName(UpdateList[c].Filename));
                if (c2 == -1)
                {
                    if (UpdateList[c].Parameter == null) FileList.Add(UpdateList[c]);
                    else
                    {
                        // The entry is rewritten under its Parameter-based key. Insert followed by
                        // RemoveAt(c + 1) replaces element c in place, so the list keeps its
                        // length and the loop index stays valid.
                        SUpdate Temp = UpdateList[c];
                        Temp.Filename = UpdateList[c].Parameter + GetExeName(UpdateList[c].Filename);
                        UpdateList.Insert(c, Temp);
                        UpdateList.RemoveAt(c + 1);
                        FileList.Add(UpdateList[c]);
                    }
                }
                else
                {
                    // An existing record is replaced only by a strictly higher version, and the
                    // new record moves to the end of the list.
                    if (new Version(FileList[c2].Version) < new Version(UpdateList[c].Version))
                    {
                        FileList.RemoveAt(c2);
                        FileList.Add(UpdateList[c]);
                    }
                }
            }
            StreamWriter fileWriter = new StreamWriter(currVersionsPath, false);
            for (int c = 0; c < FileList.Count; c++)
            {
                // Lines are written as "*Filename*Version", for example "*Tools\tool.exe*1.2.0".
                // ParseArgument reads them back with a null Operation and Parameter.
                fileWriter.WriteLine("*" + FileList[c].Filename + "*" + FileList[c].Version);
            }
            fileWriter.Close();
        }

        #endregion

        /// <summary>
        /// Creates ParentPath plus everything before the last backslash of FilePath, for example
        /// "...\UpdateFiles\" with "bin\x.dll" gives "...\UpdateFiles\bin". With no backslash after
        /// index 0, only ParentPath is created, and existing folders are left as they are.
        /// </summary>
        private void CreateDirectories(String ParentPath, String FilePath)
        {
            String DirPath = ParentPath;
            for (int c = FilePath.Length - 1; c > 0; c--)
            {
                if (FilePath[c] == '\\')
                {
                    DirPath = DirPath + FilePath.Substring(0, c);
                    break;
                }
            }
            Directory.CreateDirectory(DirPath);
        }

        /// <summary>
        /// Returns the text from the last backslash on, including the backslash: "sub\tool.exe"
        /// gives "\tool.exe". A path with no backslash after index 0 is returned whole.
        /// </summary>
        private String GetExeName(String Path)
        {
            for (int c = Path.Length - 1; c > 0; c--)
            {
                if (Path[c] == '\\')
                {
                    return Path.Substring(c);
                }
            }
            return Path;
        }

        /// <summary>
        /// Applies each entry by its Operation. Failed upd, cpy, execfrmupd, exec, del and deldir
        /// entries are logged and removed, so they are not recorded as installed.
        /// </summary>
        private void UpdateFiles(Boolean Resume, List<SUpdate> UpdateList, String ParentProc)
        {
            for (int c = 0; c < UpdateList.Count; c++)
            {
                // In resume mode the loop only looks for Updater.exe, and that entry itself is
                // skipped too; normal processing starts with the entry after it.
                if (Resume)
                {
                    if (UpdateList[c].Filename == "Updater.exe")
                    {
                        Resume = false;
                    }
                }
                else
                {
                    if (UpdateList[c].Operation == "upd")
                    {
                        // A running Updater.exe cannot overwrite itself. It writes and starts a
                        // batch that swaps in the new copy and restarts in Resume mode, then
                        // closes the form and aborts this thread. Later entries and the version
                        // record are left to the resumed run.
                        if (UpdateList[c].Filename == "Updater.exe")
                        {
                            CreateBatch(ParentProc);
                            Process.Start(Application.StartupPath.ToString() + "\\UpdateFiles\\Update.bat");
							if (this.InvokeRequired)
							{
								this.Invoke(new MethodInvoker(delegate {
									Close();
								}));
                                mUpdateThread.Abort();
							}
							else
							{
								Close();
								mUpdateThread.Abort();
							}
                        }
                        else
                        {
                            // A running instance of the target is killed first so its file can be
                            // replaced. FindAndKillProcess returns false only if one is still
                            // running.
                            if (FindAndKillProcess(UpdateList[c].Filename.ToString()))
                            {
                                // For upd, Parameter names a subfolder under the application
                                // folder, and the file lands there under its last path segment.
                                if (UpdateList[c].Parameter != null)
                                {
                                    Directory.CreateDirectory(Application.StartupPath.ToString() + "\\" + UpdateList[c].Parameter);
                                    File.Copy(Application.StartupPath.ToString() + "\\UpdateFiles\\" + UpdateList[c].Filename,
                                        Application.StartupPath.ToString() + "\\" + UpdateList[c].Parameter + "\\" + GetExeName(UpdateList[c].Filename), true);
                                }
                                else
                                {
                                    CreateDirectories(Application.StartupPath.ToString() + "\\", UpdateList[c].Filename);
                                    File.Copy(Application.StartupPath.ToString() + "\\UpdateFiles\\" + UpdateList[c].Filename,
                                        Application.StartupPath.ToString() + "\\" + UpdateList[c].Filename, true);
                                }
                            }
                            else
                            {
                                WriteError("Failed to close process: " + UpdateList[c].Filename.ToString() + " before updating");
                                UpdateList.RemoveAt(c);
                                c--;
                            }
                        }
                    }
                    else if (UpdateList[c].Operation == "cpy")
                    {
                        try
                        {
                            // For cpy, Parameter is used as a destination folder as given, not
                            // joined to the application folder as upd does.
                            if (UpdateList[c].Parameter == null) File.Copy(Application.StartupPath.ToString() + "\\UpdateFiles\\" +
                                UpdateList[c].Filename, Application.StartupPath.ToString() + "\\" + UpdateList[c].Filename, true);
                            else File.Copy(Application.StartupPath.ToString() + "\\UpdateFiles\\" + UpdateList[c].Filename,
                                UpdateList[c].Parameter + "\\" + GetExeName(UpdateList[c].Filename), true);
                        }
                        catch
                        {
                            WriteError("Failed to copy: " + Application.StartupPath.ToString() + "\\UpdateFiles\\" + UpdateList[c].Filename);
                            UpdateList.RemoveAt(c);
                            c--;
                        }
                    }
                    else if (UpdateList[c].Operation == "execfrmupd")
                    {
                        // Runs the downloaded file from UpdateFiles with Parameter as its
                        // arguments, after any running instance is closed, and waits for it to
                        // exit.
                        Process newProcess = new Process();
                        newProcess.StartInfo.FileName = Application.StartupPath.ToString() + "\\UpdateFiles\\" + UpdateList[c].Filename;
                        newProcess.StartInfo.Arguments = UpdateList[c].Parameter;
                        if (FindAndKillProcess(UpdateList[c].Filename.ToString()))
                        {
                            newProcess.Start();
                            newProcess.WaitForExit();
                        }
                        else
                        {
                            WriteError("Failed to close process: " + UpdateList[c].Filename.ToString() + " before updating");
                            UpdateList.RemoveAt(c);
                            c--;
                        }
                    }
                    else if (UpdateList[c].Operation == "exec")
                    {
                        Process newProcess = new Process();
                        // exec runs Filename as given and is never downloaded, since DownloadFiles
                        // skips it.
                        newProcess.StartInfo.FileName = UpdateList[c].Filename;
                        newProcess.StartInfo.Arguments = UpdateList[c].Parameter;
                        if (FindAndKillProcess(UpdateList[c].Filename.ToString()))
                        {
                            newProcess.Start();
                            newProcess.WaitForExit();
                        }
                        else
                        {
                            WriteError("Failed to close process: " + UpdateList[c].Filename.ToString() + " before updating");
                            UpdateList.RemoveAt(c);
                            c--;
                        }
                    }
                    else if (UpdateList[c].Operation == "regcpy")
                    {
                        Process regProcess = new Process();
                        regProcess.StartInfo.FileName = "regedit.exe";
                        // Imports the downloaded registry file silently with regedit's /s switch
                        // and waits for it to finish.
                        regProcess.StartInfo.Arguments = "/s \"" + Application.StartupPath.ToString() + "\\UpdateFiles\\" + UpdateList[c].Filename + "\"";
                        regProcess.Start();
                        regProcess.WaitForExit();
                    }
                    else if (UpdateList[c].Operation == "del")
                    {
                        try
                        {
                            File.Delete(Application.StartupPath.ToString() + "\\" + UpdateList[c].Filename);
                        }
                        catch
                        {
                            WriteError("Failed to delete file: " + Application.StartupPath.ToString() + "\\" + UpdateList[c].Filename);
                            UpdateList.RemoveAt(c);
                            c--;
                        }
                    }
                    else if (UpdateList[c].Operation == "deldir")
                    {
                        try
                        {
                            Directory.Delete(Application.StartupPath.ToString() + "\\" + UpdateList[c].Filename, true);
                        }
                        catch
                        {
                            WriteError("Failed to delete directory: " + Application.StartupPath.ToString() + "\\" + UpdateList[c].Filename);
                            UpdateList.RemoveAt(c);
                            c--;
                        }
                    }
                    else
                    {
                        // An unrecognised operation is logged but stays in the list, so its
                        // version is still recorded.
                        WriteError("Command not recognised: " + UpdateList[c].Operation + " " + UpdateList[c].Filename + " " + UpdateList[c].Version + " " + UpdateList[c].Parameter);
                    }
                }
            }
        }

        /// <summary>
        /// The batch uses ping -n 5 as a pause of about four seconds so this process can exit and
        /// release Updater.exe. It then copies the new updater over it, pauses again and starts it
        /// in Resume mode with the parent path. The first two arguments are literal words, because
        /// the Resume branch reads neither.
        /// </summary>
        private void CreateBatch(String ParentProc)
        {
            StreamWriter batWriter = new StreamWriter(Application.StartupPath.ToString() + "\\UpdateFiles\\Update.bat");
            batWriter.WriteLine("@echo off");
            batWriter.WriteLine("echo Please wait, updating files...");
            batWriter.WriteLine("ping -n 5 localhost > nul\n");
            batWriter.WriteLine("copy /Y \"" + Application.StartupPath.ToString() + "\\UpdateFiles\\Updater.exe\" \"" +
                Application.StartupPath.ToString() + "\\Updater.exe\"");
            batWriter.WriteLine("ping -n 5 localhost > nul\n");
            batWriter.WriteLine("start \"\" \"" + Application.StartupPath.ToString() + "\\Updater.exe\" URL UpdateFile Resume \"" + ParentProc + "\"");
            batWriter.WriteLine("exit");
            batWriter.Close();
        }

        /// <summary>
        /// Splits on '*'. Text before the first star is Operation, then File, then Version, and
        /// everything after the third star, including further stars, is Parameter. For example,
        /// "upd*bin\x.dll*1.0.2*Plugins" gives upd, bin\x.dll, 1.0.2 and Plugins. The fields are
        /// appended to, so callers must pass them in as null.
        /// </summary>
        private void ParseArgument(String Argument, ref String Operation, ref String File, ref String Parameter, ref String Version)
        {
            int Flag = 0;
            for (int c = 0; c < Argument.Length; c++)
            {
                if (Argument[c] == '*')
                {
                    Flag++;
                }
                else
                {
                    if (Flag == 0)
                    {
                        Operation += Argument[c];
                    }
                    else if (Flag == 1)
                    {
                        File += Argument[c];
                    }
                    else if (Flag == 2)
                    {
                        Version += Argument[c];
                    }
                    else if (Flag == 3)
                    {
                        Parameter = Argument.Substring(c);
                        break;
                    }
                }
            }
        }

        private void WriteError(String Error)
        {
            // Only the first error of a run deletes the previous log; later errors in the same run
            // are appended.
            if (mUpdateSuccess) File.Delete(Application.StartupPath.ToString() + "\\UpdateError.log");
            mUpdateSuccess = false;
            StreamWriter fileWriter = new StreamWriter(Application.StartupPath.ToString() + "\\UpdateError.log", true);
            fileWriter.WriteLine(Error);
            fileWriter.Close();
        }

        /// <summary>
        /// Compares each process name plus ".exe" with the file-name part of name, so "bin\x.exe"
        /// matches a process named "x". It kills only the first match and waits for it. The second
        /// scan runs only when none matched and returns false if a match has appeared since.
        /// Otherwise the result is true, including when nothing was running.
        /// </summary>
        private Boolean FindAndKillProcess(String name)
        {
            foreach (Process clsProcess in Process.GetProcesses())
            {
                if (clsProcess.ProcessName + ".exe" == Path.GetFileName(name))
                {
                    clsProcess.Kill();
                    clsProcess.WaitForExit();
                    return true;
                }

            }
            foreach (Process clsProcess in Process.GetProcesses())
            {
                if (clsProcess.ProcessName + ".exe" == Path.GetFileName(name))
                {
                    return false;
                }

            }
            return true;
        }
    }
}
