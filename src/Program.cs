/*
 * Prepares a fresh local copy of a package and launches it: Main clears the kasanova folder,
 * downloads kasanova.zip, unpacks it into that folder, deletes the archive and starts
 * Kasanova.exe. All paths are relative, so they resolve against the current working directory
 * rather than the executable's location. The steps share only these fixed paths and must run in
 * this order, since extraction expects an empty target and the launch expects extracted files.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using System.IO.Compression;

namespace Updater
{
    class Program
    {
        private void welcome()
        {
            Console.ForegroundColor = ConsoleColor.Red;
            Console.WriteLine(@"");
        }

        /// <summary>
        /// Empties the extraction target so the later ExtractToDirectory call, which throws when a
        /// file it would write already exists, can succeed.
        /// </summary>
        public static void removeproblems()
        {
            
            string path = @".\kasanova";
            if (Directory.Exists(path))
            {
                try
                {
                    Directory.Delete(path, true);
                    Thread.Sleep(1700);
                }
                catch (Exception e)
                {
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.WriteLine("Something went wrong " + e.ToString());
                }
                
            }
            // If the recursive delete failed and was only reported, the folder may still exist;
            // this second pass deletes its files and subfolders one by one, leaving the empty
            // folder itself in place.
            Console.WriteLine("Remove Problems done");
            DirectoryInfo dir = new DirectoryInfo(@".\kasanova");
            if (dir.Exists)
            {
                foreach (FileInfo file in dir.GetFiles()) file.Delete();
                foreach (DirectoryInfo subDirectory in dir.GetDirectories()) subDirectory.Delete(true);
            }
        }
        public static void download()
        {
            using (WebClient webClient = new WebClient())
            {
                // The PACKAGE_URL environment variable overrides the default address, and
                // DownloadFile overwrites any existing kasanova.zip.
                webClient.DownloadFile(new Uri(Environment.GetEnvironmentVariable("PACKAGE_URL") ?? "https://downloads.example/files/package.zip"), @".\kasanova.zip");
            }
            Thread.Sleep(8000);
            Console.WriteLine("Downloaded files");
        }
        public static void extract()
        {
            string zipPath = @".\kasanova.zip";
            System.IO.Compression.ZipFile.ExtractToDirectory(zipPath, @".\kasanova");
            Thread.Sleep(1000);
            // The archive is removed only after extraction succeeds; if extraction throws, the
            // method stops and the zip stays on disk.
            string path = @".\kasanova.zip";
            if (File.Exists(path))
            {
                try
                {
                    File.Delete(path);
                    Thread.Sleep(1700);
                }
                catch (Exception e)
                {
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.WriteLine("Something went wrong " + e.ToString());
                }
                
            }
            Console.WriteLine("Folder Extracted");
        }
        public static void startprocess()
        {
            string path = @".\Kasanova.exe";
            Process.Start(path);
            Thread.Sleep(600);
            Console.WriteLine("Starting process");
        }

        static void Main(string[] args)
        {
            Console.Title = "Seltania Downloader";
            Console.ForegroundColor = ConsoleColor.DarkYellow;
            string x = @"
  ▄█▀▄▄▄        ██████  ▄▄▄       ███▄    █  ██▓ ██▒   █▓ ▄▄▄      
 ██▄█▒▒████▄    ▒██    ▒ ▒████▄     ██ ▀█   █ ▓██▒▓██░   █▒▒████▄    
▓███▄░▒██  ▀█▄  ░ ▓██▄   ▒██  ▀█▄  ▓██  ▀█ ██▒▒██▒ ▓██  █▒░▒██  ▀█▄  
▓██ █▄░██▄▄▄▄██   ▒   ██▒░██▄▄▄▄██ ▓██▒  ▐▌██▒░██░  ▒██ █░░░██▄▄▄▄██ 
▒██▒ █▄▓█   ▓██▒▒██████▒▒ ▓█   ▓██▒▒██░   ▓██░░██░   ▒▀█░   ▓█   ▓██▒
▒ ▒▒ ▓▒▒▒   ▓▒█░▒ ▒▓▒ ▒ ░ ▒▒   ▓▒█░░ ▒░   ▒ ▒ ░▓     ░ ▐░   ▒▒   ▓▒█░
░ ░▒ ▒░ ▒   ▒▒ ░░ ░▒  ░ ░  ▒   ▒▒ ░░ ░░   ░ ▒░ ▒ ░   ░ ░░    ▒   ▒▒ ░
░ ░░ ░  ░   ▒   ░  ░  ░    ░   ▒      ░   ░ ░  ▒ ░     ░░    ░   ▒   
░  ░        ░  ░      ░        ░  ░         ░  ░        ░        ░  ░
                                                        ░             
";
            Console.WriteLine(x);
            removeproblems();
            download();
            extract();
            startprocess();

            Console.WriteLine("");
            Console.WriteLine("Later Fatso");
            // Keeps the final messages visible for five seconds before the process exits with code
            // 0.
            Thread.Sleep(5000);
            Environment.Exit(0);


        }
    }
}
