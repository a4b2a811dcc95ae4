// Stand-in for the WinSCP .NET assembly's Session: the members that SFTPFileSizeGroper and
// WinSCP_Interface call, doing the real work through SSH.NET (SFTP; SCP for the transfers) and
// FluentFTP (FTP). No WinSCP program runs here: ExecutablePath is only kept.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using FluentFTP;
using Renci.SshNet;
using Renci.SshNet.Common;
using Renci.SshNet.Sftp;

namespace WinSCP
{
    /// <summary>
    /// One connection to a server over SFTP, SCP or FTP.
    /// </summary>
    public sealed class Session : IDisposable
    {
        private SftpClient sftp;
        private ScpClient scp;
        private FtpClient ftp;

        /// <summary>
        /// Path of the WinSCP executable; kept only.
        /// </summary>
        public string ExecutablePath { get; set; }

        /// <summary>
        /// Connects and logs in; throws when the host key does not match or the login fails.
        /// </summary>
        public void Open(SessionOptions sessionOptions)
        {
            if (sftp != null || ftp != null)
                throw new InvalidOperationException("Session is already opened");
            int port = sessionOptions.PortNumber != 0 ? sessionOptions.PortNumber : sessionOptions.Protocol == Protocol.Ftp ? 21 : 22;
            try
            {
                if (sessionOptions.Protocol == Protocol.Ftp)
                {
                    ftp = new FtpClient(sessionOptions.HostName, sessionOptions.UserName, sessionOptions.Password, port);
                    ftp.Connect();
                    return;
                }
                var methods = new List<AuthenticationMethod>();
                if (sessionOptions.Password != null)
                    methods.Add(new PasswordAuthenticationMethod(sessionOptions.UserName, sessionOptions.Password));
                if (!string.IsNullOrEmpty(sessionOptions.SshPrivateKeyPath))
                    methods.Add(new PrivateKeyAuthenticationMethod(sessionOptions.UserName, new PrivateKeyFile(sessionOptions.SshPrivateKeyPath)));
                var connectionInfo = new ConnectionInfo(sessionOptions.HostName, port, sessionOptions.UserName, methods.ToArray());
                sftp = Connect(new SftpClient(connectionInfo), sessionOptions.SshHostKey);
                if (sessionOptions.Protocol == Protocol.Scp)
                    scp = Connect(new ScpClient(connectionInfo, RemotePathTransformation.ShellQuote), sessionOptions.SshHostKey);
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Details of a remote file; throws when the path does not exist.
        /// </summary>
        public RemoteFileInfo GetFileInfo(string path)
        {
            return Stat(path) ?? throw new FileNotFoundException("Remote file '" + path + "' does not exist.");
        }

        public bool FileExists(string path)
        {
            return Stat(path) != null;
        }

        /// <summary>
        /// The parent directory ".." first, then the directory's entries.
        /// </summary>
        public RemoteDirectoryInfo ListDirectory(string path)
        {
            RemoteFileInfo directory = Stat(path);
            if (directory == null || !directory.IsDirectory)
                throw new DirectoryNotFoundException("Remote directory '" + path + "' does not exist.");
            // The FTP server lists no parent entry, so one is put first; the SSH server's own is moved first.
            List<RemoteFileInfo> files = ftp != null
                ? ftp.GetListing(path).Select(ToInfo).Prepend(new RemoteFileInfo { Name = "..", IsDirectory = true }).ToList()
                : sftp.ListDirectory(path).Select(ToInfo).Where(f => f.Name != ".").OrderBy(f => f.Name != "..").ToList();
            return new RemoteDirectoryInfo { Files = files };
        }

        /// <summary>
        /// Uploads a local file; a remote path ending in '/' is a folder that keeps the file's name.
        /// </summary>
        public TransferOperationResult PutFiles(string localPath, string remotePath, bool remove = false, TransferOptions options = null)
        {
            return Attempt(new TransferOperationResult(), () =>
            {
                if (remotePath.EndsWith('/'))
                    remotePath += Path.GetFileName(localPath);
                bool ascii = options?.TransferMode == TransferMode.Ascii;
                byte[] data = File.ReadAllBytes(localPath);
                // FTP carries text as CRLF and the server turns it into its own line ends.
                using var stream = new MemoryStream(ascii ? ToLineEnds(data, ftp != null ? "\r\n" : "\n") : data);
                if (ftp != null)
                {
                    ftp.Config.UploadDataType = ascii ? FtpDataType.ASCII : FtpDataType.Binary;
                    if (ftp.UploadStream(stream, remotePath) != FtpStatus.Success)
                        throw new IOException("Cannot upload to '" + remotePath + "'.");
                }
                else if (scp != null)
                    scp.Upload(stream, remotePath);
                else
                    sftp.UploadFile(stream, remotePath);
                if (remove)
                    File.Delete(localPath);
            });
        }

        /// <summary>
        /// Downloads a remote file; a local path ending in '/' is a folder that keeps the file's name.
        /// </summary>
        public TransferOperationResult GetFiles(string remotePath, string localPath, bool remove = false, TransferOptions options = null)
        {
            return Attempt(new TransferOperationResult(), () =>
            {
                if (localPath.EndsWith('/'))
                    localPath += remotePath.Substring(remotePath.LastIndexOf('/') + 1);
                bool ascii = options?.TransferMode == TransferMode.Ascii;
                using var stream = new MemoryStream();
                if (ftp != null)
                {
                    ftp.Config.DownloadDataType = ascii ? FtpDataType.ASCII : FtpDataType.Binary;
                    if (!ftp.DownloadStream(stream, remotePath))
                        throw new IOException("Cannot download '" + remotePath + "'.");
                }
                else if (scp != null)
                    scp.Download(remotePath, stream);
                else
                    sftp.DownloadFile(remotePath, stream);
                File.WriteAllBytes(localPath, ascii ? ToLineEnds(stream.ToArray(), Environment.NewLine) : stream.ToArray());
                if (remove)
                    Delete(remotePath);
            });
        }

        public RemovalOperationResult RemoveFiles(string path)
        {
            return Attempt(new RemovalOperationResult(), () => Delete(path));
        }

        /// <summary>
        /// Closes the connection.
        /// </summary>
        public void Dispose()
        {
            sftp?.Dispose();
            scp?.Dispose();
            ftp?.Dispose();
            sftp = null;
            scp = null;
            ftp = null;
        }

        private static T Connect<T>(T client, string sshHostKey) where T : BaseClient
        {
            if (!string.IsNullOrEmpty(sshHostKey))
            {
                // "ssh-ed25519 255 <SHA-256 base64>": the key's type and fingerprint must both match.
                string[] parts = sshHostKey.Split(' ');
                client.HostKeyReceived += (sender, e) =>
                    e.CanTrust = parts[0] == e.HostKeyName && parts[^1].TrimEnd('=') == e.FingerPrintSHA256.TrimEnd('=');
            }
            client.Connect();
            return client;
        }

        /// <summary>
        /// Runs an operation of an open session, keeping its failure in the result for Check.
        /// </summary>
        private T Attempt<T>(T result, Action operation) where T : OperationResultBase
        {
            EnsureOpened();
            try
            {
                operation();
            }
            catch (Exception e)
            {
                result.Failure = e;
            }
            return result;
        }

        private void EnsureOpened()
        {
            if (sftp == null && ftp == null)
                throw new InvalidOperationException("Session is not opened");
        }

        /// <summary>
        /// Details of a remote path, or null when it does not exist.
        /// </summary>
        private RemoteFileInfo Stat(string path)
        {
            EnsureOpened();
            if (ftp != null)
            {
                FtpListItem item = ftp.GetObjectInfo(path);
                return item == null ? null : ToInfo(item);
            }
            try
            {
                return ToInfo(sftp.Get(path));
            }
            catch (SftpPathNotFoundException)
            {
                return null;
            }
        }

        private void Delete(string path)
        {
            if (ftp != null)
                ftp.DeleteFile(path);
            else
                sftp.DeleteFile(path);
        }

        private static RemoteFileInfo ToInfo(ISftpFile file)
        {
            return new RemoteFileInfo { Name = file.Name, Length = file.Length, LastWriteTime = file.LastWriteTime, IsDirectory = file.IsDirectory };
        }

        private static RemoteFileInfo ToInfo(FtpListItem item)
        {
            return new RemoteFileInfo { Name = item.Name, Length = item.Size, LastWriteTime = item.Modified, IsDirectory = item.Type == FtpObjectType.Directory };
        }

        private static byte[] ToLineEnds(byte[] data, string lineEnd)
        {
            return Encoding.Latin1.GetBytes(Encoding.Latin1.GetString(data).Replace("\r\n", "\n").Replace("\n", lineEnd));
        }
    }
}
