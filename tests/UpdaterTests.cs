/*
 * Tests that run the Updater and check its effects. Its arguments are a server URL, a list file
 * name, a mode, and optionally a quoted command to start afterwards. List lines read
 * action*path*version. FileVersions.ver holds "*path*version" lines for entries already applied.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    public class UpdaterTests
    {
        /// <summary>
        /// Waits up to 60 s and fails if the process is still running; the returned process lets
        /// callers read ExitCode.
        /// </summary>
        static Process Run(Site site, string args)
        {
            Process updater = site.Start("Updater.exe", args);
            Assert.True(updater.WaitForExit(60000), "Updater did not end");
            return updater;
        }

        [Fact]
        public void CheckCountsNewerAndMissingEntriesThenStartsParentWithTray()
        {
            using (Site site = new Site("Updater"))
            {
                site.Write(Path.Combine(site.Remote, "List.txt"), "upd*A.txt*1.1\nupd*B.txt*2.0\nupd*C.txt*1.0\n");
                // A.txt's 1.1 is newer than the local 1.0 and B.txt is missing locally, while
                // C.txt matches, which makes the expected count 2.
                site.Write(Path.Combine(site.Program, "FileVersions.ver"), "*A.txt*1.0\n*C.txt*1.0\n");
                site.Script(Path.Combine(site.Program, "Parent.exe"), "echo \"$@\" > \"$(dirname \"$0\")/parent.log\"");

                // The fourth argument is one quoted string holding the parent path and its "tray"
                // argument.
                Process updater = Run(site, site.Url + " List.txt Check \"" + Path.Combine(site.Program, "Parent.exe") + " tray\"");

                // Check reports the count as the exit code and downloads nothing, so UpdateFiles
                // is never created.
                Assert.Equal(2, updater.ExitCode);
                Assert.False(Directory.Exists(Path.Combine(site.Program, "UpdateFiles")));
                string log = Path.Combine(site.Program, "parent.log");
                Site.WaitFor(() => File.Exists(log));
                Assert.Equal("tray", File.ReadAllText(log).Trim());
            }
        }

        [Fact]
        public void UpdateAppliesEntriesRecordsThemAndLogsAMissingDownload()
        {
            using (Site site = new Site("Updater"))
            {
                // The list has one entry for each action, plus Missing.txt, which the server
                // lacks, and Busy.exe, which is running.
                site.Write(Path.Combine(site.Remote, "List.txt"),
                    "upd*Sub\\New.txt*2.0\ncpy*Copy.txt*0.10\ndel*Old.txt*1.0\ndeldir*OldDir*1.0\nupd*Missing.txt*1.0\nregcpy*Settings.reg*1.0\nupd*Busy.exe*1.0\n");
                site.Write(Path.Combine(site.Remote, "Sub", "New.txt"), "new");
                site.Write(Path.Combine(site.Remote, "Copy.txt"), "copy");
                site.Write(Path.Combine(site.Remote, "Settings.reg"), "REGEDIT4");
                site.Write(Path.Combine(site.Remote, "Busy.exe"), "busy");
                // The server's 0.10 must count as newer than 0.9.0, so versions compare by number
                // per part, not as text.
                site.Write(Path.Combine(site.Program, "FileVersions.ver"), "*Copy.txt*0.9.0\n");
                site.Write(Path.Combine(site.Program, "Busy.exe"), "old");
                // A copy of sleep named Busy.exe runs from outside the program folder and shares
                // only its name with the target file.
                File.Copy("/bin/sleep", Path.Combine(site.Folder, "Busy.exe"));
                Process busy = Process.Start(new ProcessStartInfo(Path.Combine(site.Folder, "Busy.exe"), "60") { UseShellExecute = false });
                site.Write(Path.Combine(site.Program, "Old.txt"), "old");
                site.Write(Path.Combine(site.Program, "OldDir", "Inner.txt"), "old");

                Run(site, site.Url + " List.txt Update");

                Assert.Equal("new", File.ReadAllText(Path.Combine(site.Program, "Sub", "New.txt")));
                Assert.Equal("copy", File.ReadAllText(Path.Combine(site.Program, "Copy.txt")));
                // The sleep was for 60 s, so ending within 10 s shows the Updater stopped the
                // process with that name before replacing Busy.exe.
                Assert.True(busy.WaitForExit(10000));
                Assert.Equal("busy", File.ReadAllText(Path.Combine(site.Program, "Busy.exe")));
                // The regedit found on PATH logs the text of the file it was given.
                Assert.Equal("REGEDIT4", File.ReadAllText(Path.Combine(site.Program, "regedit.log")).Trim());
                Assert.False(File.Exists(Path.Combine(site.Program, "Old.txt")));
                Assert.False(Directory.Exists(Path.Combine(site.Program, "OldDir")));
                // Each applied entry, deletions included, is recorded in list order. Copy.txt's
                // old line is replaced, not duplicated, and Missing.txt is left out.
                Assert.Equal(new[] { "*Sub\\New.txt*2.0", "*Copy.txt*0.10", "*Old.txt*1.0", "*OldDir*1.0", "*Settings.reg*1.0", "*Busy.exe*1.0" },
                    File.ReadAllLines(Path.Combine(site.Program, "FileVersions.ver")));
                Assert.Equal("Failed to download file: Missing.txt", File.ReadAllText(Path.Combine(site.Program, "UpdateError.log")).Trim());
            }
        }

        [Fact]
        public void SelfUpdateStopsAtTheBatchAndItsStartLineResumesTheRest()
        {
            using (Site site = new Site("Updater"))
            {
                site.Write(Path.Combine(site.Remote, "List.txt"), "upd*A.txt*1.0\nupd*Updater.exe*2.0\nupd*B.txt*1.0\n");
                site.Write(Path.Combine(site.Remote, "A.txt"), "a");
                site.Write(Path.Combine(site.Remote, "B.txt"), "b");
                File.Copy(Path.Combine(site.Program, "Updater.exe"), Path.Combine(site.Remote, "Updater.exe"));

                Run(site, site.Url + " List.txt Update");

                Assert.True(File.Exists(Path.Combine(site.Program, "A.txt")));
                // The run stops at Updater.exe and leaves B.txt for the batch's restart.
                Assert.False(File.Exists(Path.Combine(site.Program, "B.txt")));
                string[] batch = File.ReadAllLines(Path.Combine(site.Program, "UpdateFiles", "Update.bat"));
                string start = batch.Single(line => line.StartsWith("start "));
                // Tokens are either quoted strings or bare runs. Skip(2) drops "start" and the
                // token after it, so args[0] is the Updater path.
                string[] args = Regex.Matches(start, "\"([^\"]*)\"|(\\S+)").Cast<Match>().Skip(2).Select(m => m.Value).ToArray();
                Assert.Equal(Path.Combine(site.Program, "Updater.exe"), args[0].Trim('"').Replace('\\', '/'));

                // Rerunning with the remaining tokens must resume after Updater.exe and apply
                // B.txt.
                Run(site, string.Join(" ", args.Skip(1)));

                Assert.Equal("b", File.ReadAllText(Path.Combine(site.Program, "B.txt")));
                Assert.Equal(new[] { "*A.txt*1.0", "*Updater.exe*2.0", "*B.txt*1.0" }, File.ReadAllLines(Path.Combine(site.Program, "FileVersions.ver")));
            }
        }
    }
}
