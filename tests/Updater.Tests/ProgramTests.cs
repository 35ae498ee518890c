using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace Updater.Tests
{
    public class ProgramTests
    {
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void UpdateReplacesPackageFolderAndStartsGame(bool oldInstall)
        {
            string work = Directory.CreateTempSubdirectory("updater-").FullName;
            string package = Path.Combine(work, @".\kasanova");
            string game = Path.Combine(work, @".\Kasanova.exe");
            // The game is a shell script that writes a marker file, so the test can prove the
            // updater launched it.
            File.WriteAllText(game, "#!/bin/sh\necho ran > marker\n");
            File.SetUnixFileMode(game, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            if (oldInstall)
            {
                Directory.CreateDirectory(package);
                File.WriteAllText(Path.Combine(package, "stale.txt"), "old");
            }

            MemoryStream zip = new MemoryStream();
            // Passing true leaves the MemoryStream open, and disposing the archive writes the
            // zip's central directory before ToArray reads it.
            using (ZipArchive archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            {
                using (StreamWriter w = new StreamWriter(archive.CreateEntry("readme.txt").Open())) w.Write("hello");
                using (StreamWriter w = new StreamWriter(archive.CreateEntry("data/level.dat").Open())) w.Write("42");
            }

            // Binding to port 0 lets the system pick a free port, which is then released for
            // HttpListener to use.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            string prefix = "http://127.0.0.1:" + port + "/";
            HttpListener server = new HttpListener();
            server.Prefixes.Add(prefix);
            server.Start();
            Task.Run(() =>
            {
                HttpListenerContext context = server.GetContext();
                context.Response.OutputStream.Write(zip.ToArray());
                context.Response.Close();
            });

            ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Updater.dll"));
            start.WorkingDirectory = work;
            start.Environment["PACKAGE_URL"] = prefix + "package.zip";
            start.RedirectStandardOutput = true;
            Process updater = Process.Start(start);
            // Reading stdout to the end before WaitForExit stops the child from blocking on a full
            // pipe.
            string output = updater.StandardOutput.ReadToEnd();
            updater.WaitForExit();
            server.Stop();

            Assert.Equal(0, updater.ExitCode);
            Assert.Equal("hello", File.ReadAllText(Path.Combine(package, "readme.txt")));
            Assert.Equal("42", File.ReadAllText(Path.Combine(package, "data", "level.dat")));
            // The stale file must be gone, so an old folder is replaced rather than merged into.
            Assert.False(File.Exists(Path.Combine(package, "stale.txt")));
            Assert.False(File.Exists(Path.Combine(work, @".\kasanova.zip")));
            Assert.Equal("ran\n", File.ReadAllText(Path.Combine(work, "marker")));
            foreach (string message in new[] { "Remove Problems done", "Downloaded files", "Folder Extracted", "Starting process", "Later Fatso" })
                Assert.Contains(message, output);
            Directory.Delete(work, true);
        }
    }
}
