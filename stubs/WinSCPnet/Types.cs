// Stand-in for the WinSCP .NET assembly (namespace WinSCP): the options, file details and results
// that SFTPFileSizeGroper and WinSCP_Interface use. Session.cs does the work.
using System;
using System.Collections.Generic;
using System.IO;

namespace WinSCP
{
    /// <summary>
    /// The protocol a session speaks.
    /// </summary>
    public enum Protocol { Sftp, Scp, Ftp }

    /// <summary>
    /// How a transfer treats line ends: Ascii turns them into the receiving side's, the others keep the bytes.
    /// </summary>
    public enum TransferMode { Binary, Ascii, Automatic }

    /// <summary>
    /// Where and how a session connects.
    /// </summary>
    public sealed class SessionOptions
    {
        public Protocol Protocol { get; set; }
        public string HostName { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// 0 takes the protocol's default port, 22 or 21.
        /// </summary>
        public int PortNumber { get; set; }

        /// <summary>
        /// Fingerprint of the server's key, e.g. "ssh-ed25519 255 &lt;SHA-256 base64&gt;"; when unset, any key is taken.
        /// </summary>
        public string SshHostKey { get; set; }

        /// <summary>
        /// Path of a private key file, offered beside the password.
        /// </summary>
        public string SshPrivateKeyPath { get; set; }
    }

    public sealed class TransferOptions
    {
        public TransferMode TransferMode { get; set; }
    }

    /// <summary>
    /// Details of a remote file or directory, as the server gives them.
    /// </summary>
    public sealed class RemoteFileInfo
    {
        public string Name { get; internal set; }
        public long Length { get; internal set; }
        public DateTime LastWriteTime { get; internal set; }
        public bool IsDirectory { get; internal set; }

        public override string ToString()
        {
            return Name;
        }
    }

    public sealed class RemoteDirectoryInfo
    {
        public IList<RemoteFileInfo> Files { get; internal set; }
    }

    /// <summary>
    /// Outcome of an operation; Check throws when it failed.
    /// </summary>
    public class OperationResultBase
    {
        internal Exception Failure;

        public void Check()
        {
            if (Failure != null)
                throw new IOException(Failure.Message, Failure);
        }
    }

    public sealed class TransferOperationResult : OperationResultBase { }

    public sealed class RemovalOperationResult : OperationResultBase { }
}
