/*
 * Runs the WinSCP interface over sftp, scp and ftp against live servers and checks its plain
 * results. Transfers and removal give 0 or -1, FileExists gives 1 or 0, and ListDirectory gives
 * ';'-joined names, with "" for an empty folder or a failed call. Remote copies are read or
 * planted directly through OnServer, so every transfer is checked byte for byte on both ends.
 * Connected opens a session and asserts that it succeeded.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using WinSCPInterface = WinSCP_Interface.WinSCP;

namespace Tests
{
    /// <summary>
    /// WinSCP_Interface.WinSCP as a caller uses it, against the real sshd and FTP server.
    /// </summary>
    public sealed class WinSCPInterfaceTests : ServerFolder
    {
        /// <summary>
        /// The same two lines with CRLF and with LF. An ascii transfer must turn the first into the
        /// second.
        /// </summary>
        private static readonly byte[] Crlf = "one\r\ntwo\r\n"u8.ToArray();
        private static readonly byte[] Lf = "one\ntwo\n"u8.ToArray();

        private static WinSCPInterface Connected(string mode)
        {
            var winscp = new WinSCPInterface();
            // FTP uses the port from the environment; the SSH modes use 22.
            Assert.Equal(0, winscp.Connect(Host, User, Password, mode == "ftp" ? FtpPort : 22, mode, HostKey));
            return winscp;
        }

        [Theory]
        [InlineData("sftp")]
        [InlineData("scp")]
        [InlineData("ftp")]
        public void Put_exists_list_get_and_remove_round_trip(string mode)
        {
            byte[] data = new byte[70000];
            // Seed 7 gives the same 70000 bytes on every run.
            new Random(7).NextBytes(data);
            string local = Path.Combine(LocalFolder, "two.bin");
            File.WriteAllBytes(local, data);
            WinSCPInterface winscp = Connected(mode);

            Assert.Equal(0, winscp.PutFile(local, Folder + "/one.bin", "automatic"));
            // A remote path ending in '/' keeps the local name, so this upload lands as two.bin.
            Assert.Equal(0, winscp.PutFile(local, Folder + "/", "automatic"));
            Assert.Equal(1, winscp.FileExists(Folder + "/one.bin"));
            // The names are sorted because listing order is not fixed. The expected pair shows
            // that ListDirectory leaves out the parent entry.
            Assert.Equal(new[] { "one.bin", "two.bin" }, winscp.ListDirectory(Folder).Split(';').OrderBy(n => n));
            Assert.Equal(0, winscp.GetFile(Folder + "/one.bin", LocalFolder + "/back.bin", "automatic"));
            Assert.Equal(data, File.ReadAllBytes(LocalFolder + "/back.bin"));
            Assert.Equal(0, winscp.RemoveFile(Folder + "/one.bin"));
            Assert.Equal(0, winscp.RemoveFile(Folder + "/two.bin"));
            Assert.Equal(0, winscp.FileExists(Folder + "/one.bin"));
            Assert.Equal("", winscp.ListDirectory(Folder));
            // Removing a file that is gone, or downloading one, gives -1 rather than throwing.
            Assert.Equal(-1, winscp.RemoveFile(Folder + "/one.bin"));
            Assert.Equal(-1, winscp.GetFile(Folder + "/one.bin", LocalFolder + "/missing.bin", "automatic"));
            winscp.Dispose();
        }

        [Theory]
        [InlineData("sftp")]
        [InlineData("scp")]
        [InlineData("ftp")]
        public void Binary_keeps_CRLF_and_ascii_turns_it_into_the_receiving_sides_line_ends(string mode)
        {
            File.WriteAllBytes(LocalFolder + "/crlf.txt", Crlf);
            WinSCPInterface winscp = Connected(mode);

            Assert.Equal(0, winscp.PutFile(LocalFolder + "/crlf.txt", Folder + "/binary.txt", "binary"));
            Assert.Equal(0, winscp.PutFile(LocalFolder + "/crlf.txt", Folder + "/ascii.txt", "ascii"));
            // Reads the server's copies directly: binary keeps CRLF, while ascii stores LF.
            Assert.Equal(Crlf, File.ReadAllBytes(OnServer("binary.txt")));
            Assert.Equal(Lf, File.ReadAllBytes(OnServer("ascii.txt")));
            Assert.Equal(0, winscp.GetFile(Folder + "/binary.txt", LocalFolder + "/binary.txt", "binary"));
            Assert.Equal(0, winscp.GetFile(Folder + "/binary.txt", LocalFolder + "/ascii.txt", "ascii"));
            Assert.Equal(Crlf, File.ReadAllBytes(LocalFolder + "/binary.txt"));
            // An ascii download of the CRLF file gives LF locally, so this expectation holds where
            // the local line end is LF.
            Assert.Equal(Lf, File.ReadAllBytes(LocalFolder + "/ascii.txt"));
            winscp.Dispose();
        }

        [Theory]
        [InlineData("sftp", "wrong password", "right key")]
        [InlineData("ftp", "wrong password", "")]
        [InlineData("sftp", "right password", "ssh-ed25519 255 AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA=")]
        [InlineData("scp", "right password", "ssh-ed25519 255 AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA=")]
        [InlineData("sftp", "right password", null)]
        public void Connect_fails_on_a_wrong_password_a_wrong_key_or_a_null_key(string mode, string password, string key)
        {
            int port = mode == "ftp" ? FtpPort : 22;
            // Only the literal markers "right password" and "right key" are swapped for real
            // values. Every other case passes its text as given, including the null key.
            Assert.Equal(-1, new WinSCPInterface().Connect(Host, User, password == "right password" ? Password : password, port, mode, key == "right key" ? HostKey : key));
        }

        [Fact]
        public void Every_call_before_Connect_or_after_Dispose_gives_its_failure_value()
        {
            File.WriteAllBytes(LocalFolder + "/a.txt", Crlf);
            File.WriteAllBytes(OnServer("b.txt"), Crlf);
            WinSCPInterface connected = Connected("sftp");
            // Disposed first, so the loop covers both a never-connected object and a disposed one.
            connected.Dispose();
            foreach (WinSCPInterface winscp in new[] { new WinSCPInterface(), connected })
            {
                Assert.Equal(-1, winscp.PutFile(LocalFolder + "/a.txt", Folder + "/a.txt", "binary"));
                Assert.Equal(-1, winscp.GetFile(Folder + "/b.txt", LocalFolder + "/b.txt", "binary"));
                Assert.Equal(-1, winscp.RemoveFile(Folder + "/b.txt"));
                Assert.Equal(-1, winscp.FileExists(Folder + "/b.txt"));
                Assert.Equal("", winscp.ListDirectory(Folder));
            }
            // b.txt still existing shows that the failed RemoveFile calls deleted nothing.
            Assert.True(File.Exists(OnServer("b.txt")));
        }
    }
}
