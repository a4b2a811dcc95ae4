/*
 * Looks up metadata of one remote file over SFTP through the WinSCP .NET library, returning its
 * size, last write time, directory flag or name. Each lookup goes through a GetRemoteFileInfo
 * overload, which builds session options, opens a fresh session, asks for the file's info and
 * disposes the session before returning. The seven-argument overloads take every connection
 * setting as an argument. The one-argument overloads instead read the static fields, so the static
 * properties must be set before they are called, and those values are shared by every caller in
 * the process.
 */
using System;

namespace SFTPFileSizeGroper
{
    /// <summary>
    /// Holds no instance state; every member is static, so connection settings stored here are
    /// shared by all callers until they are overwritten.
    /// </summary>
    class WinSCPImpl
    {
        /// <summary>
        /// Read only by the parameterless ObtainSessionInformation; the seven-argument overloads
        /// never consult these fields.
        /// </summary>
        private static String hostName;

        private static String userName;

        private static String password;

        private static String sshHostKey;

        private static String sshPrivateKey;

        /// <summary>
        /// Passed to Session.ExecutablePath by the one-argument GetRemoteFileInfo rather than
        /// placed in the session options.
        /// </summary>
        private static String winSCPExecutableLocation;

        public static String HostName
        {
            get { return hostName; }
            set { hostName = value; }
        }

        public static String UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        public static String Password
        {
            get { return password; }
            set { password = value; }
        }

        public static String SshHostKey
        {
            get { return sshHostKey; }
            set { sshHostKey = value; }
        }

        public static String SshPrivateKey
        {
            get { return sshPrivateKey; }
            set { sshPrivateKey = value; }
        }

        public static String WinSCPExecutableLocation
        {
            get { return winSCPExecutableLocation; }
            set { winSCPExecutableLocation = value; }
        }

        /// <summary>
        /// Method GetFileSize
        /// </summary>
        /// <param name="pFilePath"></param>
        /// <returns></returns>
        public static long GetFileSize(String pFilePath)
        {
            // Depends on HostName and the other static properties having been set beforehand,
            // since the session options come from the static fields.
            return GetRemoteFileInfo(pFilePath).Length;
        }

        /// <summary>
        /// Method GetFileSize
        /// </summary>
        /// <param name="pFilePath"></param>
        /// <param name="pHostName"></param>
        /// <param name="pUserName"></param>
        /// <param name="pPassword"></param>
        /// <param name="pSshHostKey"></param>
        /// <param name="pSshPrivateKey"></param>
        /// <param name="pWinSCPExecutableLocation"></param>
        /// <returns></returns>
        public static long GetFileSize(String pFilePath, String pHostName, String pUserName, String pPassword, String pSshHostKey, String pSshPrivateKey, String pWinSCPExecutableLocation)
        {
            // Opens and closes a whole SFTP session for this one value, so fetching both the size
            // and the write time of the same file costs two connections.
            return GetRemoteFileInfo(pFilePath, pHostName, pUserName, pPassword, pSshHostKey, pSshPrivateKey, pWinSCPExecutableLocation).Length;
        }

        /// <summary>
        /// Method GetFileLastWriteTime
        /// </summary>
        /// <param name="pFilePath"></param>
        /// <returns></returns>
        public static DateTime GetFileLastWriteTime(String pFilePath)
        {
            return GetRemoteFileInfo(pFilePath).LastWriteTime;
        }

        /// <summary>
        /// Follows the same path as GetFileSize but reads LastWriteTime from the returned info; the
        /// caller in SFTPFileSizeGroper turns it into a string with DateTime's default
        /// current-culture format.
        /// </summary>
        public static DateTime GetFileLastWriteTime(String pFilePath, String pHostName, String pUserName, String pPassword, String pSshHostKey, String pSshPrivateKey, String pWinSCPExecutableLocation)
        {
            return GetRemoteFileInfo(pFilePath, pHostName, pUserName, pPassword, pSshHostKey, pSshPrivateKey, pWinSCPExecutableLocation).LastWriteTime;
        }

        /// <summary>
        /// Method IsDirectory
        /// </summary>
        /// <param name="pFilePath"></param>
        /// <returns></returns>
        public static bool IsDirectory(String pFilePath)
        {
            // Reports true when the path names a directory rather than a file, again through a
            // fresh session built from the static settings.
            return GetRemoteFileInfo(pFilePath).IsDirectory;
        }

        /// <summary>
        /// Method GetFileName
        /// </summary>
        /// <param name="pFilePath"></param>
        /// <returns></returns>
        public static String GetFileName(String pFilePath)
        {
            return GetRemoteFileInfo(pFilePath).Name;
        }

        /// <summary>
        /// Gets Remote File Information
        /// </summary>
        /// <param name="pFilePath"></param>
        /// <param name="pHostName"></param>
        /// <param name="pUserName"></param>
        /// <param name="pPassword"></param>
        /// <param name="pSshHostKey"></param>
        /// <param name="pSshPrivateKey"></param>
        /// <param name="pWinSCPExecutableLocation"></param>
        /// <returns></returns>
        private static WinSCP.RemoteFileInfo GetRemoteFileInfo(String pFilePath, String pHostName, String pUserName, String pPassword, String pSshHostKey, String pSshPrivateKey, String pWinSCPExecutableLocation)
        {
            // Declared outside the using block so that the info can still be returned after the
            // session has been disposed.
            WinSCP.RemoteFileInfo lRemoteFileInfo = null;
            WinSCP.SessionOptions lSessionOptions = ObtainSessionInformation(WinSCP.Protocol.Sftp, pHostName, pUserName, pPassword, pSshHostKey, pSshPrivateKey);
            // The using block disposes the session, closing the connection, even when Open or
            // GetFileInfo throws; the exception then propagates to the caller.
            using (WinSCP.Session lSession = new WinSCP.Session())
            {
                // Set before Open, which starts the WinSCP executable that this path points to.
                lSession.ExecutablePath = pWinSCPExecutableLocation;
                lSession.Open(lSessionOptions);
                lRemoteFileInfo = lSession.GetFileInfo(pFilePath);
            }
            return lRemoteFileInfo;
        }

        /// <summary>
        /// Gets Remote File Information
        /// </summary>
        /// <param name="pFilePath"></param>
        /// <returns></returns>
        private static WinSCP.RemoteFileInfo GetRemoteFileInfo(String pFilePath)
        {
            WinSCP.RemoteFileInfo lRemoteFileInfo = null;
            WinSCP.SessionOptions lSessionOptions = ObtainSessionInformation();
            using (WinSCP.Session lSession = new WinSCP.Session())
            {
                // Reads the backing field directly; it holds the same value that the
                // WinSCPExecutableLocation property exposes.
                lSession.ExecutablePath = winSCPExecutableLocation;
                lSession.Open(lSessionOptions);
                lRemoteFileInfo = lSession.GetFileInfo(pFilePath);
            }
            return lRemoteFileInfo;
        }


        /// <summary>
        /// Obtains Session Information
        /// </summary>
        /// <returns></returns>
        private static WinSCP.SessionOptions ObtainSessionInformation()
        {
            // The protocol is fixed to SFTP here, whereas the other overload takes it as an
            // argument. Both a password and a private key are supplied, and sshPrivateKey is used
            // as a path to the key file, not as key text.
            WinSCP.SessionOptions lSessionOptions = new WinSCP.SessionOptions
            {
                Protocol = WinSCP.Protocol.Sftp,
                HostName = hostName,
                UserName = userName,
                Password = password,
                SshHostKey = sshHostKey,
                SshPrivateKeyPath = sshPrivateKey
            };
            return lSessionOptions;
        }

        /// <summary>
        /// Obtains Session Information
        /// </summary>
        /// <param name="pProtocol"></param>
        /// <param name="pHostName"></param>
        /// <param name="pUserName"></param>
        /// <param name="pPassword"></param>
        /// <param name="pSshHostKey"></param>
        /// <param name="pSshPrivateKey"></param>
        /// <returns></returns>
        private static WinSCP.SessionOptions ObtainSessionInformation(WinSCP.Protocol pProtocol, String pHostName, String pUserName, String pPassword, String pSshHostKey, String pSshPrivateKey)
        {
            // The only caller passes WinSCP.Protocol.Sftp, so in practice both overloads build
            // SFTP options.
            WinSCP.SessionOptions lSessionOptions = new WinSCP.SessionOptions
            {
                Protocol = pProtocol,
                HostName = pHostName,
                UserName = pUserName,
                Password = pPassword,
                SshHostKey = pSshHostKey,
                SshPrivateKeyPath = pSshPrivateKey
            };
            return lSessionOptions;
        }
    }
}
