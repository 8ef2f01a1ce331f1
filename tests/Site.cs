using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

// The Updater reads the name of every process before it replaces a file; under Mono that fails for a
// process that ends meanwhile, so no test starts processes while another runs.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // A temp program folder holding a built program and the stand-in wget, and the stand-in
    // update server serving the folder Remote on 127.0.0.1.
    public sealed class Site : IDisposable
    {
        public static readonly string Root = FindRoot(AppDomain.CurrentDomain.BaseDirectory);
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "site" + Guid.NewGuid().ToString("N"));
        public readonly string Program, Remote;
        public readonly int Port;
        readonly List<Process> mStarted = new List<Process>();

        public Site(string project)
        {
            Program = Directory.CreateDirectory(Path.Combine(Folder, "program")).FullName;
            Remote = Directory.CreateDirectory(Path.Combine(Folder, "remote")).FullName;
            string config = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent.Name;
            foreach (string file in Directory.GetFiles(Path.Combine(Root, project, "bin", config, "net48")))
                File.Copy(file, Path.Combine(Program, Path.GetFileName(file)));
            Directory.CreateDirectory(Path.Combine(Program, "wget", "bin"));
            File.Copy(Path.Combine(Root, "stubs", "wget", "bin", "wget.exe"), Path.Combine(Program, "wget", "bin", "wget.exe"));
            Chmod(Path.Combine(Program, "wget", "bin", "wget.exe"));

            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            mStarted.Add(Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(Root, "stubs", "server.py") + "\" " + Port + " \"" + Remote + "\"") { UseShellExecute = false }));
            for (int tries = 0; ; tries++)
            {
                try { new TcpClient("127.0.0.1", Port).Close(); break; }
                catch (SocketException) { if (tries > 100) throw; Thread.Sleep(100); }
            }
        }

        public string Url { get { return "http://127.0.0.1:" + Port + "/"; } }

        public void Write(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        // A shell script named like a Windows program, as Mono starts one; it runs the given lines.
        public void Script(string path, string lines)
        {
            Write(path, "#!/bin/sh\n" + lines + "\n");
            Chmod(path);
        }

        // Runs mono <program folder>/exe args from the program folder, as a user does.
        public Process Start(string exe, string args)
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(Program, exe) + "\" " + args);
            info.UseShellExecute = false;
            info.WorkingDirectory = Program;
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            info.EnvironmentVariables["http_proxy"] = Url;
            info.EnvironmentVariables["PATH"] = Path.Combine(Root, "stubs", "regedit") + ":" + Environment.GetEnvironmentVariable("PATH");
            mStarted.Add(Process.Start(info));
            return mStarted[mStarted.Count - 1];
        }

        public static void WaitFor(Func<bool> condition)
        {
            for (int c = 0; c < 150 && !condition(); c++) Thread.Sleep(200);
        }

        static void Chmod(string path)
        {
            Process.Start(new ProcessStartInfo("chmod", "+x \"" + path + "\"") { UseShellExecute = false }).WaitForExit();
        }

        static string FindRoot(string folder)
        {
            while (!File.Exists(Path.Combine(folder, "minoLia.slnx"))) folder = Path.GetDirectoryName(folder.TrimEnd('/'));
            return folder;
        }

        public void Dispose()
        {
            foreach (Process started in mStarted)
                if (!started.HasExited) { started.Kill(); started.WaitForExit(); }
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
