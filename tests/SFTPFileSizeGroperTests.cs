/*
 * Checks the groper against a live SSH server. Each test writes files straight into the served
 * folder on this machine through OnServer, then reads their size or time back over the network.
 * The groper is built from the inherited host settings and a fixed executable path. The tests
 * cover FilePath against explicit paths, the key file logging in once the password is spoiled, and
 * the settings text. They also cover empty settings failing before any connection, and a
 * mismatched host key or a missing file throwing.
 */
using System;
using System.IO;
using Xunit;
using Groper = SFTPFileSizeGroper.SFTPFileSizeGroper;

namespace Tests
{
    /// <summary>
    /// SFTPFileSizeGroper as a caller uses it, against the real sshd.
    /// </summary>
    public sealed class SFTPFileSizeGroperTests : ServerFolder
    {
        private Groper NewGroper(string pFilePath)
        {
            // The executable path only has to show up in the ToString text.
            return new Groper(Host, User, Password, HostKey, KeyFile, "/usr/bin/winscp") { FilePath = pFilePath };
        }

        /// <summary>
        /// Makes a file of the given size and last write time in the remote folder; gives its remote path.
        /// </summary>
        private string MakeFile(string pName, int pSize, DateTime pLastWriteTime)
        {
            // Works locally because the remote folder is this same directory. The bytes are all
            // zero, since only their count is read back.
            File.WriteAllBytes(OnServer(pName), new byte[pSize]);
            File.SetLastWriteTime(OnServer(pName), pLastWriteTime);
            // Folder is relative to the account's home, so the returned remote path is relative
            // too.
            return Folder + "/" + pName;
        }

        [Fact]
        public void GetFileSize_gives_the_byte_count_of_FilePath_or_the_path_given()
        {
            Groper lGroper = NewGroper(MakeFile("a.bin", 1048576, DateTime.Now));
            string lOther = MakeFile("b.bin", 4321, DateTime.Now);

            // Sizes come back as the decimal byte count in a string.
            Assert.Equal("1048576", lGroper.GetFileSize());
            Assert.Equal("4321", lGroper.GetFileSize(lOther));

            // The key file logs in when the password does not.
            lGroper.HostPassword = "wrong";
            Assert.Equal("1048576", lGroper.GetFileSize());
        }

        [Fact]
        public void GetFileLastWriteTime_gives_the_time_of_FilePath_or_the_path_given()
        {
            DateTime lTime = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Local);
            Groper lGroper = NewGroper(MakeFile("a.txt", 1, lTime));
            string lOther = MakeFile("b.txt", 1, lTime.AddDays(-400));

            // The time is compared as DateTime.ToString text, so the result must match the local
            // time formatted in the current culture.
            Assert.Equal(lTime.ToString(), lGroper.GetFileLastWriteTime());
            Assert.Equal(lTime.AddDays(-400).ToString(), lGroper.GetFileLastWriteTime(lOther));
        }

        [Fact]
        public void ToString_gives_the_settings_one_a_line_with_the_password_hidden()
        {
            string lExpected = string.Join(Environment.NewLine, "", "FilePath: f", "HostName: " + Host, "HostUserName: " + User,
                "HostPassword: ********", "HostSshHostKey: " + HostKey, "HostSshPrivateKey: " + KeyFile,
                "WinSCPExecutableLocation: /usr/bin/winscp", "", "");

            Assert.Equal(lExpected, NewGroper("f").ToString());
        }

        [Fact]
        public void An_empty_setting_or_path_throws_InvalidOperationException_before_connecting()
        {
            string lPath = MakeFile("a.txt", 1, DateTime.Now);
            foreach (string lField in new[] { "FilePath", "HostName", "HostUserName", "HostPassword", "HostSshHostKey", "HostSshPrivateKey", "WinSCPExecutableLocation" })
            {
                Groper lGroper = NewGroper(lPath);
                // Sets each setting by name through reflection, so these must stay public fields.
                // GetField gives null for a property, and SetValue would then throw.
                typeof(Groper).GetField(lField).SetValue(lGroper, "");
                Assert.Throws<InvalidOperationException>(() => lGroper.GetFileSize());
                Assert.Throws<InvalidOperationException>(() => lGroper.GetFileLastWriteTime());
                if (lField == "FilePath")
                {
                    // The path overloads do not need FilePath.
                    Assert.Equal("1", lGroper.GetFileSize(lPath));
                    continue;
                }
                Assert.Throws<InvalidOperationException>(() => lGroper.GetFileSize(lPath));
                Assert.Throws<InvalidOperationException>(() => lGroper.GetFileLastWriteTime(lPath));
            }
            // An empty path passed to an overload fails the same way as an empty FilePath.
            Assert.Throws<InvalidOperationException>(() => NewGroper(lPath).GetFileSize(""));
            Assert.Throws<InvalidOperationException>(() => NewGroper(lPath).GetFileLastWriteTime(""));
        }

        [Fact]
        public void A_wrong_host_key_or_a_missing_file_throws()
        {
            Groper lGroper = NewGroper(MakeFile("a.txt", 1, DateTime.Now));
            lGroper.HostSshHostKey = "ssh-ed25519 255 AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA=";
            // ThrowsAny is used because the exception type for a mismatched fingerprint is not
            // pinned down.
            Assert.ThrowsAny<Exception>(() => lGroper.GetFileSize());

            Assert.ThrowsAny<Exception>(() => NewGroper(Folder + "/missing.txt").GetFileLastWriteTime());
        }
    }
}
