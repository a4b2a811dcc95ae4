using System;
using System.IO;

namespace Tests
{
    /// <summary>
    /// The servers that servers.sh starts, read from the environment it sets, and a fresh folder for each
    /// test: one in the test account's home, which both servers serve, and a local one.
    /// </summary>
    public abstract class ServerFolder : IDisposable
    {
        protected static readonly string Host = Env("WINSCP_HOST");
        protected static readonly string User = Env("WINSCP_USER");
        protected static readonly string Password = Env("WINSCP_PASSWORD");
        protected static readonly string HostKey = Env("WINSCP_HOSTKEY");
        protected static readonly string KeyFile = Env("WINSCP_KEYFILE");
        protected static readonly int FtpPort = int.Parse(Env("WINSCP_FTP_PORT"));

        /// <summary>
        /// The remote folder, relative to the account's home (the FTP server's root).
        /// </summary>
        protected readonly string Folder = "test-" + Guid.NewGuid().ToString("N");

        protected readonly string LocalFolder = Directory.CreateTempSubdirectory().FullName;

        protected ServerFolder()
        {
            Directory.CreateDirectory(OnServer(""));
            File.SetUnixFileMode(OnServer(""), (UnixFileMode)Convert.ToInt32("777", 8));
        }

        /// <summary>
        /// Where a file of the remote folder lies on this machine.
        /// </summary>
        protected string OnServer(string pName)
        {
            return Path.Combine(Env("WINSCP_HOME"), Folder, pName);
        }

        public void Dispose()
        {
            Directory.Delete(OnServer(""), true);
            Directory.Delete(LocalFolder, true);
        }

        private static string Env(string pName)
        {
            return Environment.GetEnvironmentVariable(pName) ?? throw new InvalidOperationException(pName + " is unset: run the tests through servers.sh");
        }
    }
}
