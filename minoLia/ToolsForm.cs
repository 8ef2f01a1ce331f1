/*
 * Builds a tabbed launcher of downloadable tools from Tools\Tools.ini under the startup folder,
 * and keeps that file in step with what is actually installed on disk. LoadToolsIni fetches a
 * newer copy of the file through wget, parses it into mTabs, may rewrite its downloaded flags, and
 * creates one button per program. Each button name carries the tab and program indices, which the
 * mouse handler decodes to find the entry again. Clicks download and silently install, launch or
 * remove a tool, then update both mTabs and the button colour. On closing, the flags are written
 * back to the file from the disk state and Form1 is notified through SetToolsNullState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

using System.Threading;

using System.IO;

namespace _minoLia
{
    public partial class ToolsForm : Form
    {
        /// <summary>
        /// Owning form; this class uses it only to call SetToolsNullState when the form closes.
        /// </summary>
        Form1 mForm1;
        /// <summary>
        /// Built in code by LoadToolsIni rather than by the designer, and disposed and recreated on
        /// every forced reload.
        /// </summary>
        private System.Windows.Forms.TabControl ToolsTabsCon;

        /// <summary>
        /// Parsed contents of Tools.ini: one Tab per '*' line, each holding its programs in file
        /// order. Button names and control indices mirror these positions, so the list order must
        /// not change while the buttons exist.
        /// </summary>
        private List<Tab> mTabs;

        private MenuStrip menuStrip1;
        private ToolStripMenuItem updateToolsToolStripMenuItem;

        public ToolsForm(Form1 pForm)
        {
            // Runs before InitializeComponent, so the tab control is added to Controls ahead of
            // the menu strip. It passes false because ToolsTabsCon is still null, and the forced
            // path would dispose it.
            LoadToolsIni(false);
            //load tools.ini
            this.InitializeComponent();
            mForm1 = pForm;
            // The closing handler rewrites Tools.ini and notifies mForm1, so mForm1 must be set
            // before the form can close.
            Closing += ToolsForm_Closing;

        }


        private void updateToolsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Forces a reload: the downloaded copy replaces the local file even when its first
            // line matches, and the tab control is rebuilt from scratch.
            LoadToolsIni(true);
        }

        /// <summary>
        /// Copies Tools.ini line by line into Tools_new.ini and changes only the third line of each
        /// program. That line becomes true or false depending on whether
        /// Tools\ButtonName\ProgramPath exists, and the new file is then swapped in. The copy
        /// assumes the file holds exactly one header line, one line per tab and four lines per
        /// program, in the order mTabs was parsed; extra or blank lines would shift every later
        /// block.
        /// </summary>
        private void ToolsForm_Closing(object sender, CancelEventArgs e)
        {
            int TabCount;
            int ProgCount;
            StreamWriter writer = null;
            StreamReader reader = null;
            try
            {
                writer = new StreamWriter(Application.StartupPath.ToString() + @"\Tools\" + "Tools_new.ini");
                reader = new StreamReader(Application.StartupPath.ToString() + @"\Tools\" + "Tools.ini");

                // Copies the version line unchanged; LoadToolsIni compares it with the downloaded
                // copy.
                writer.WriteLine(reader.ReadLine());
                for (TabCount = 0; TabCount < mTabs.Count(); TabCount++)
                {
                    // Copies the '*' tab line.
                    writer.WriteLine(reader.ReadLine());
                    for (ProgCount = 0; ProgCount < mTabs[TabCount].ProgsList.Count(); ProgCount++)
                    {
                        if (File.Exists(Application.StartupPath.ToString() + @"\Tools\" + mTabs[TabCount].ProgsList[ProgCount].ButtonName + @"\" + mTabs[TabCount].ProgsList[ProgCount].ProgramPath))
                        {
                            // Program is a struct, so the indexer yields a copy. Inserting the
                            // edited copy at ProgCount and removing the old entry, now at
                            // ProgCount + 1, replaces the entry in place.
                            Program tempProg = mTabs[TabCount].ProgsList[ProgCount];
                            tempProg.Downloaded = true;
                            mTabs[TabCount].ProgsList.Insert(ProgCount, tempProg);
                            mTabs[TabCount].ProgsList.RemoveAt(ProgCount + 1);

                            // Copies the '+' name line and the path line, writes the new flag,
                            // discards the old flag line and copies the download path line.
                            writer.WriteLine(reader.ReadLine());
                            writer.WriteLine(reader.ReadLine());
                            writer.WriteLine("true");
                            reader.ReadLine();
                            writer.WriteLine(reader.ReadLine());
                        }
                        else
                        {
                            // Same four-line pattern with the flag written as false; the entry in
                            // mTabs keeps its old value here.
                            writer.WriteLine(reader.ReadLine());
                            writer.WriteLine(reader.ReadLine());
                            writer.WriteLine("false");
                            reader.ReadLine();
                            writer.WriteLine(reader.ReadLine());
                        }

                    }

                }

                reader.Close();
                writer.Close();

                // The swap waits until both streams are closed, because the files stay open until
                // then.
                File.Delete(Application.StartupPath.ToString() + @"\Tools\" + "Tools.ini");
                File.Move(Application.StartupPath.ToString() + @"\Tools\" + "Tools_new.ini", Application.StartupPath.ToString() + @"\Tools\" + "Tools.ini");

            }
            catch
            {
                // On any exception, Tools.ini is not replaced and the partial Tools_new.ini is
                // left in place. The close itself still goes ahead, because e.Cancel is never set.
                if (reader != null) reader.Close();
                if (writer != null) writer.Close();
                MessageBox.Show("An error occured while writing the tools.ini file", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // Reached whether or not the write-back succeeded.
            mForm1.SetToolsNullState();
        }

        /// <summary>
        /// Brings Tools.ini up to date, parses it into mTabs and rebuilds the tab control with one
        /// button per program. With SkipToolCheck false, as from the constructor, the downloaded
        /// copy replaces the local file only if its first line differs. With true, as from the
        /// menu, it replaces the file unless the download has no lines, and the downloaded flags
        /// are then recomputed from the disk. A call with true needs ToolsTabsCon to already exist.
        /// </summary>
        private void LoadToolsIni(bool SkipToolCheck)
        {
            // Set when an existing Tools.ini was replaced or a reload was forced, since the file's
            // flags may then not match the installed tools. It triggers the flag rewrite below; a
            // first download with no local file leaves it false.
            bool Updated = false;

            if (SkipToolCheck)
            {
                Updated = true;
            }

            if(!Directory.Exists(Application.StartupPath.ToString() + @"\Tools"))
            {
                Directory.CreateDirectory(Application.StartupPath.ToString() + @"\Tools");
            }

            if (!File.Exists(Application.StartupPath.ToString() + @"\Tools\" + "Tools.ini"))
            {
                // No local copy yet, so the file is downloaded straight into place without any
                // comparison.
                GetFile(Application.StartupPath.ToString() + @"\Tools\" + "Tools.ini", "http://update.example//remote//Tools//Tools.ini", true);
            }
            else
            {
                // Fetches into a side file so the local copy survives if the download yields
                // nothing.
                GetFile(Application.StartupPath.ToString() + @"\Tools\" + "Tools_new.ini", "http://update.example//remote//Tools//Tools.ini", true);
                StreamReader reader1 = new StreamReader(Application.StartupPath.ToString() + @"\Tools\" + "Tools.ini");
                StreamReader reader2 = new StreamReader(Application.StartupPath.ToString() + @"\Tools\" + "Tools_new.ini");

                // Only the first line of each file is compared; it serves as the version marker.
                string stringReader1 = reader1.ReadLine();
                string stringReader2 =reader2.ReadLine();

                reader1.Close();
                reader2.Close();

                // Keeps the local file when the first lines match on a normal load, or when the
                // downloaded file has no lines. Example: equal first lines with SkipToolCheck true
                // still go to the replace branch.
                if ((stringReader1 == stringReader2 && !SkipToolCheck) || stringReader2 == null)  //doesn't update version is old or internet isn't available
                {
                    File.Delete(Application.StartupPath.ToString() + @"\Tools\" + "Tools_new.ini");
                }
                else  //Update version found
                {
                    File.Delete(Application.StartupPath.ToString() + @"\Tools\" + "Tools.ini");
                    File.Move(Application.StartupPath.ToString() + @"\Tools\" + "Tools_new.ini", Application.StartupPath.ToString() + @"\Tools\" + "Tools.ini");
                    Updated = true;
                }
            }


            // On a reload, the previous tab control is emptied and disposed, so no stale buttons
            // with old indices remain.
            if (SkipToolCheck)
            {
                ToolsTabsCon.Controls.Clear();
                ToolsTabsCon.Dispose();
            }

            ToolsTabsCon = new System.Windows.Forms.TabControl();

            this.SuspendLayout();

            // Placed at y 30, just below the 24-pixel menu strip. The width of 266 holds the two
            // 118-wide button columns at x 5 and x 132.
            ToolsTabsCon.Location = new System.Drawing.Point(12, 30);
            ToolsTabsCon.Name = "tabControl1";
            ToolsTabsCon.SelectedIndex = 0;
            ToolsTabsCon.Size = new System.Drawing.Size(266, 540);
            ToolsTabsCon.TabIndex = 0;

            this.Controls.Add(ToolsTabsCon);


            // If Tools.ini cannot be opened, the form keeps an empty tab control and only the
            // error is shown.
            TextReader reader = null;
            try
            {
                reader = new StreamReader(Application.StartupPath.ToString() + @"\Tools\" + "Tools.ini");
            }
            catch
            {
                MessageBox.Show("Error: Tools.ini is missing, tools menu cannot be loaded..", "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            }
            if (reader != null)
            {
                string configLine;

                try
                {
                    if (SkipToolCheck == true)
                    {
                        mTabs.Clear();
                    }
                    mTabs = new List<Tab>();
                    // Tracks the tab that the following '+' entries belong to, so entries in the
                    // file must start with a '*' line.
                    int CurrentTab = -1;
                    while ((configLine = reader.ReadLine()) != null)
                    {
                       
                        // A '*' line opens a new tab named by the rest of the line. Lines starting
                        // with neither '*' nor '+', including the version line and empty lines,
                        // are skipped.
                        if (configLine.Length > 0 && configLine[0] == '*')
                        {
                            configLine = configLine.Remove(0, 1);
                            Tab tempTab = new Tab();
                            tempTab.ProgsList = new List<Program>();
                            tempTab.TabName = configLine;
                            mTabs.Add(tempTab);
                            CurrentTab++;
                        }
                        else if (configLine.Length > 0 && configLine[0] == '+')
                        {
                            // A '+' line starts a four-line entry: the button name after the '+',
                            // the executable path relative to Tools\ButtonName, the downloaded
                            // flag, and the download path that is appended to the remote Tools
                            // address when installing.
                            Program tempProg = new Program();

                            configLine = configLine.Remove(0, 1);
                            tempProg.ButtonName = configLine;

                            configLine = reader.ReadLine();
                            tempProg.ProgramPath = configLine;

                            configLine = reader.ReadLine();
                            // Only the exact text false counts as not downloaded; any other value,
                            // such as true or True, counts as downloaded.
                            if (configLine.ToString() == "false")
                            {
                                tempProg.Downloaded = false;
                            }
                            else
                            {
                                tempProg.Downloaded = true;
                            }

                            configLine = reader.ReadLine();
                            tempProg.DownloadPath = configLine;

                            mTabs[CurrentTab].ProgsList.Add(tempProg);


                        }
                    }
                }
                finally
                {
                    reader.Close();
                }

                // Rewrites the flag line of each program whose executable exists to true and marks
                // that entry in mTabs; other entries keep the flag read from the file. It relies
                // on the same fixed layout as the closing handler: one header line, one line per
                // tab and four lines per program.
                if (Updated == true)
                {
                    StreamReader reader1 = new StreamReader(Application.StartupPath.ToString() + @"\Tools\" + "Tools.ini");
                    StreamWriter writer = new StreamWriter(Application.StartupPath.ToString() + @"\Tools\" + "Tools_new.ini");
                    int TabCount;
                    int ProgCount;
                    writer.WriteLine(reader1.ReadLine());

                    for (TabCount = 0; TabCount < mTabs.Count(); TabCount++)
                    {
                        writer.WriteLine(reader1.ReadLine());
                        for (ProgCount = 0; ProgCount < mTabs[TabCount].ProgsList.Count(); ProgCount++)
                        {

                            if (File.Exists(Application.StartupPath.ToString() + @"\Tools\" + mTabs[TabCount].ProgsList[ProgCount].ButtonName + @"\" + mTabs[TabCount].ProgsList[ProgCount].ProgramPath))
                            {
                                Program tempProg = mTabs[TabCount].ProgsList[ProgCount];
                                tempProg.Downloaded = true;
                                // Writes the struct copy back into the list, as in the closing
                                // handler.
                                mTabs[TabCount].ProgsList.Insert(ProgCount, tempProg);
                                mTabs[TabCount].ProgsList.RemoveAt(ProgCount + 1);

                                writer.WriteLine(reader1.ReadLine());
                                writer.WriteLine(reader1.ReadLine());
                                writer.WriteLine("true");
                                reader1.ReadLine();
                                writer.WriteLine(reader1.ReadLine());
                            }
                            else
                            {
                                writer.WriteLine(reader1.ReadLine());
                                writer.WriteLine(reader1.ReadLine());
                                writer.WriteLine(reader1.ReadLine());
                                writer.WriteLine(reader1.ReadLine());
                            }

                        }

                    }

                    reader1.Close();
                    writer.Close();

                    // Swaps in the rewritten file after both streams are closed.
                    File.Delete(Application.StartupPath.ToString() + @"\Tools\" + "Tools.ini");
                    File.Move(Application.StartupPath.ToString() + @"\Tools\" + "Tools_new.ini", Application.StartupPath.ToString() + @"\Tools\" + "Tools.ini");



                }

                // Creates tab pages in mTabs order and buttons in program order. Each button's
                // index within its page's Controls therefore equals its ProgIndex, which the mouse
                // handler relies on when recolouring.
                int TabIndex;
                int ProgIndex;
                for (TabIndex = 0; TabIndex < mTabs.Count; TabIndex++)
                {
                    TabPage tab = AddTab(mTabs[TabIndex].TabName);
                    if (mTabs[TabIndex].ProgsList != null)
                    {
                        for (ProgIndex = 0; ProgIndex < mTabs[TabIndex].ProgsList.Count; ProgIndex++)
                        {
                            AddButton(tab, mTabs[TabIndex].ProgsList[ProgIndex], TabIndex, ProgIndex);
                        }
                    }
                }
            }

            this.ResumeLayout(false);
        }

        /// <summary>
        /// One tool entry parsed from a four-line block of Tools.ini. Being a struct, a copy read
        /// from a list must be written back for a change to take effect.
        /// </summary>
        private struct Program
        {
            public string ButtonName;
            public string ProgramPath;
            public bool Downloaded;
            public string DownloadPath;
        }

        /// <summary>
        /// A '*' section of Tools.ini and the programs listed under it.
        /// </summary>
        private struct Tab
        {
            public string TabName;
            public List<Program> ProgsList;
        }

        /// <summary>
        /// Decodes the clicked button's name into tab and program indices to find its entry. A left
        /// click installs a tool that is not downloaded or launches one that is; a right click,
        /// after confirmation, deletes an installed tool's folder. Each outcome updates Downloaded
        /// in mTabs and the button colour, green for installed and red otherwise. Tools.ini itself
        /// is rewritten only when the form closes, and other mouse buttons do nothing.
        /// </summary>
        private void btnElement_MouseDown(Object sender, MouseEventArgs e)
        {
            Button button = (Button)sender;

            int TabIndex = 0;
            int ProgIndex = 0;

            ConvertFromLocation(button.Name.ToString(), ref TabIndex, ref ProgIndex);

            if (e.Button == MouseButtons.Left)
            {
                if (!mTabs[TabIndex].ProgsList[ProgIndex].Downloaded)
                {
                    // Each tool lives in its own folder, Tools\ButtonName, which the installer is
                    // also given as its target.
                    if (!Directory.Exists(Application.StartupPath.ToString() + @"\Tools\" + mTabs[TabIndex].ProgsList[ProgIndex].ButtonName))
                    {
                        Directory.CreateDirectory(Application.StartupPath.ToString() + @"\Tools\" + mTabs[TabIndex].ProgsList[ProgIndex].ButtonName);
                    }

                    // Saves the download as install_ButtonName.exe in that folder, from the remote
                    // Tools address plus DownloadPath. The wget window is shown, and the UI thread
                    // blocks until wget exits and then for two more seconds.
                    GetFile(Application.StartupPath.ToString() + @"\Tools\" + mTabs[TabIndex].ProgsList[ProgIndex].ButtonName + @"\" + @"install_" + mTabs[TabIndex].ProgsList[ProgIndex].ButtonName + @".exe", "http://update.example/remote/Tools/" + mTabs[TabIndex].ProgsList[ProgIndex].DownloadPath, false);
                    Thread.Sleep(2000);
                    if (File.Exists(Application.StartupPath.ToString() + @"\Tools\" + mTabs[TabIndex].ProgsList[ProgIndex].ButtonName + @"\" + @"install_" + mTabs[TabIndex].ProgsList[ProgIndex].ButtonName + @".exe"))
                    {
                        // Runs the installer hidden with /S and a /D= target of the tool folder.
                        // It blocks until the installer exits, then waits a second before deleting
                        // it.
                        Process install = new Process();
                        install.StartInfo.FileName = Application.StartupPath.ToString() + @"\Tools\" + mTabs[TabIndex].ProgsList[ProgIndex].ButtonName + @"\" + @"install_" + mTabs[TabIndex].ProgsList[ProgIndex].ButtonName + @".exe";
                        install.StartInfo.Arguments = "/S /D=" + Application.StartupPath.ToString() + @"\Tools\" + mTabs[TabIndex].ProgsList[ProgIndex].ButtonName + @"\";
                        install.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                        install.Start();
                        install.WaitForExit();
                        Thread.Sleep(1000);
                        try
                        {
                            File.Delete(Application.StartupPath.ToString() + @"\Tools\" + mTabs[TabIndex].ProgsList[ProgIndex].ButtonName + @"\" + @"install_" + mTabs[TabIndex].ProgsList[ProgIndex].ButtonName + @".exe");
                        }
                        catch
                        {
                            MessageBox.Show("Unable to delete tool installer file, file will need to be deleted manually","Deletion error",MessageBoxButtons.OK,MessageBoxIcon.Error);
                        }
                        //check directory for files.
                        string[] files = Directory.GetFiles(Application.StartupPath.ToString() + @"\Tools\" + mTabs[TabIndex].ProgsList[ProgIndex].ButtonName, "*.*", SearchOption.AllDirectories);
                        // Success means only that some file remains anywhere under the tool folder
                        // after the installer is deleted; the executable named by ProgramPath is
                        // not checked here.
                        if (files.Length > 0) //if there is a file in the folder the program should have downloaded, if not download didnt work
                        {
                            Program tempProg = mTabs[TabIndex].ProgsList[ProgIndex];
                            tempProg.Downloaded = true;
                            mTabs[TabIndex].ProgsList.Insert(ProgIndex, tempProg);
                            mTabs[TabIndex].ProgsList.RemoveAt(ProgIndex + 1);
                            // Controls[ProgIndex] is this button, because AddButton added buttons
                            // in program order and nothing else is placed on a tab page.
                            ToolsTabsCon.TabPages[TabIndex].Controls[ProgIndex].BackColor = Color.LightGreen;
                        }
                        else
                        {
                            MessageBox.Show("Program did not install correctly, download may have been corrupt", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            try
                            {
                                // Non-recursive delete, which succeeds only on an empty folder; a
                                // failure is reported instead of thrown.
                                Directory.Delete(Application.StartupPath.ToString() + @"\Tools\" + mTabs[TabIndex].ProgsList[ProgIndex].ButtonName);
                            }
                            catch
                            {
                                MessageBox.Show("Unable to delete tool installer file, file will need to be deleted manually","Deletion error",MessageBoxButtons.OK,MessageBoxIcon.Error);
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show("Installer not found: Download URL may be incorrect of missing", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    // Installed: starts the executable at Tools\ButtonName\ProgramPath without
                    // waiting for it.
                    if (File.Exists(Application.StartupPath.ToString() + @"\Tools\" + mTabs[TabIndex].ProgsList[ProgIndex].ButtonName + @"\" + mTabs[TabIndex].ProgsList[ProgIndex].ProgramPath))
                    {
                        Process program = new Process();
                        program.StartInfo.FileName = Application.StartupPath.ToString() + @"\Tools\" + mTabs[TabIndex].ProgsList[ProgIndex].ButtonName + @"\" + mTabs[TabIndex].ProgsList[ProgIndex].ProgramPath;
                        program.Start();
                    }
                    else
                    {
                        // The flag said downloaded, but the executable is gone. The whole tool
                        // folder is removed recursively and the entry flips to not downloaded, so
                        // the next left click reinstalls it.
                        MessageBox.Show("The application was not found, it will be removed from the list", "Application not found", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        if (Directory.Exists(Application.StartupPath.ToString() + @"\Tools\" + mTabs[TabIndex].ProgsList[ProgIndex].ButtonName))
                        {
                            Directory.Delete(Application.StartupPath.ToString() + @"\Tools\" + mTabs[TabIndex].ProgsList[ProgIndex].ButtonName, true);
                        }

                        Program tempProg = mTabs[TabIndex].ProgsList[ProgIndex];
                        tempProg.Downloaded = false;
                        mTabs[TabIndex].ProgsList.Insert(ProgIndex, tempProg);
                        mTabs[TabIndex].ProgsList.RemoveAt(ProgIndex + 1);
                        ToolsTabsCon.TabPages[TabIndex].Controls[ProgIndex].BackColor = Color.IndianRed;
                    }
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                // Only installed tools can be removed. If the folder delete throws, for example
                // while the tool is running, the catch reports it and the entry stays unchanged,
                // because the flag is changed only after the delete.
                if (mTabs[TabIndex].ProgsList[ProgIndex].Downloaded)
                {
                    try
                    {
                        DialogResult result = MessageBox.Show("Are you sure you wish to remove this application?", "Remove?", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                        if (result == DialogResult.Yes)
                        {
                            if (Directory.Exists(Application.StartupPath.ToString() + @"\Tools\" + mTabs[TabIndex].ProgsList[ProgIndex].ButtonName))
                            {
                                Directory.Delete(Application.StartupPath.ToString() + @"\Tools\" + mTabs[TabIndex].ProgsList[ProgIndex].ButtonName, true);
                            }

                            Program tempProg = mTabs[TabIndex].ProgsList[ProgIndex];
                            tempProg.Downloaded = false;
                            mTabs[TabIndex].ProgsList.Insert(ProgIndex, tempProg);
                            mTabs[TabIndex].ProgsList.RemoveAt(ProgIndex + 1);
                            ToolsTabsCon.TabPages[TabIndex].Controls[ProgIndex].BackColor = Color.IndianRed;
                        }

                    }
                    catch
                    {
                        MessageBox.Show("An error occured while deleting the application, make sure the application is closed first", "Error while deleting", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    MessageBox.Show("You cannot delete a application that is not installed", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Appends a white tab page to ToolsTabsCon, so pages get indices in call order that match
        /// mTabs.
        /// </summary>
        private TabPage AddTab(string TabName)
        {
            TabPage Tab = new TabPage(TabName);
            Tab.BackColor = Color.White;

            ToolsTabsCon.TabPages.Add(Tab);

            return Tab;
        }

        /// <summary>
        /// Creates the button for one program; its name encodes its indices for
        /// btnElement_MouseDown, and its colour shows the Downloaded flag.
        /// </summary>
        private void AddButton(TabPage Tab, Program Prog, int TabIndex, int ProgIndex)
        {
            Button button = new Button();

            button.Name = GenerateName(TabIndex, ProgIndex);
            button.Text = Prog.ButtonName;
            if (Prog.Downloaded)
            {
                button.BackColor = Color.LightGreen;
            }
            else
            {
                button.BackColor = Color.IndianRed;
            }
            button.Width = 118;
            button.Location = GenerateLocation(TabIndex, ProgIndex);
            button.MouseDown += btnElement_MouseDown;

            Tab.Controls.Add(button);
        }

        /// <summary>
        /// Example: tab 2 and program 5 give 2.5, which ConvertFromLocation turns back into 2 and
        /// 5.
        /// </summary>
        private string GenerateName(int TabIndex, int ProgIndex)
        {
            return Convert.ToString(TabIndex) + "." + Convert.ToString(ProgIndex);
        }

        /// <summary>
        /// Lays buttons out in two columns with rows 30 pixels apart: even indices at x 5 and odd
        /// indices at x 132, each pair sharing a row. Example: ProgIndex 4 gives (5, 70) and
        /// ProgIndex 5 gives (132, 70). TabIndex is not used.
        /// </summary>
        private Point GenerateLocation(int TabIndex, int ProgIndex)
        {
            Point P; P = new Point();
            float Div = (float)ProgIndex / 2.0F;
            // Zero only for an even ProgIndex, since the float half minus the integer half is 0.5
            // for odd values.
            if (Div - (ProgIndex / 2) == 0)
            {
                P.X = 5;
                if (ProgIndex == 0)
                {
                    P.Y = 10;
                }
                else
                {
                    P.Y = 10 + ((ProgIndex / 2) * 30);
                }
            }
            else
            {
                P.X = 132;
                if (ProgIndex == 1)
                {
                    P.Y = 10;
                }
                else
                {
                    P.Y = 10 + (((ProgIndex - 1) / 2) * 30);
                }
            }
            return P;
        }

        /// <summary>
        /// Inverse of GenerateName: the digits before the '.' form the tab index and the digits
        /// after it the program index. Convert.ToInt32 throws if either part is empty or not a
        /// number.
        /// </summary>
        private void ConvertFromLocation(string Location, ref int TabIndex, ref int ProgIndex)
        {
            bool firstInt = true;
            string Tab = "";
            string Prog = "";
            for (int i = 0; i < Location.Length; i++)
            {
                // Advancing i skips the dot itself, so the next character goes into Prog. Example:
                // 2.5 gives Tab 2 and Prog 5.
                if (Location[i] == '.') { firstInt = false; i++; }
                if (firstInt) { Tab += Location[i]; }
                else { Prog += Location[i]; }
            }
            TabIndex = Convert.ToInt32(Tab);
            ProgIndex = Convert.ToInt32(Prog);
        }

        /// <summary>
        /// Downloads Address to Destination by running wget from wget\bin under the startup path
        /// and waiting for it to exit. It returns nothing and reports no failed download, so
        /// callers check the resulting file instead. Hidden only hides the wget window.
        /// </summary>
        private void GetFile(string Destination, string Address, bool Hidden)
        {
            if (File.Exists(Application.StartupPath.ToString() + @"\wget\bin\wget.exe"))
            {
                // use wget.
                Process wgetProcess = new Process();
                wgetProcess.StartInfo.FileName = Application.StartupPath.ToString() + @"\wget\bin\wget.exe";
                // -T 5 sets a five-second network timeout, -t 3 allows three tries and -O names
                // the output file. Double quotes are stripped from both values so that each can be
                // wrapped in quotes as a single argument, for example a path containing spaces.
                wgetProcess.StartInfo.Arguments = "-T 5 -t 3 -O " + '"' + Destination.Replace("\"", "") + '"' + " " + '"' + Address.Replace("\"", "") + '"';
                if (Hidden == true)
                {
                    wgetProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                }
                wgetProcess.Start();
                Thread.Sleep(200);
                wgetProcess.WaitForExit();
            }
            else
            {
                // Without wget nothing is downloaded; the message mentions the tools config even
                // when the call was for an installer.
                MessageBox.Show("Wget was not found, cannot get tools config", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
