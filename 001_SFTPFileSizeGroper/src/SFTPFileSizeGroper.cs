using System;
using System.Runtime.InteropServices;

namespace SFTPFileSizeGroper {
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class SFTPFileSizeGroper
    {
        /// <summary>
        /// Specifies the full path and the name of the SFTP filename whose details need to be obtained.
        /// Eg: /subdir/filename
        /// </summary>
        public string FilePath;

        /// <summary>
        /// Specifies the host name to which the SFTP server is connected to.
        /// </summary>
        public string HostName;

        /// <summary>
        /// Specifies the host username
        /// </summary>
        public string HostUserName;

        /// <summary>
        /// Specifies the host password.
        /// </summary>
        public string HostPassword;

        /// <summary>
        /// Specifies the hostkey. This can be obtained by executing the following command
        /// winscp com /script=C:\script.txt /log="winscp.log"
        /// In Usage
        /// Usage is manual and straightforward:
        /// 
        ///    Generate / obtain public & private keys.
        ///    Copy server’s or service provider’s host key fingerprint from login dialog to the WinSCP’s window title.
        ///    Setup session with
        ///        host name,
        ///        login name,
        ///        private key (see Advanced Site Settings, Connection, Authentication for making ssh.ppk from id_dsa),
        ///        and host key.
        /// 
        /// Copy the capture host key at the script.txt file located in the winscp product folder.
        /// Eg: if application is in C:\Program Files (x86)\WinSCP
        /// Then the script.txt file can be found in C:\Program Files (x86)\WinSCP\script.txt
        /// </summary>
        public string HostSshHostKey;

        /// <summary>
        /// Specifies the private key location created using the winscp.com program.
        /// </summary>
        public string HostSshPrivateKey;

        /// <summary>
        /// Specifies the WinSCP executable location.
        /// </summary>
        public string WinSCPExecutableLocation;

        /// <summary>
        /// Constructor SFTPFileSizeGroper
        /// </summary>
        public SFTPFileSizeGroper() { }
        
        /// <summary>
        /// Parameterized Constructor SFTPFileSizeGroper
        /// </summary>
        /// <param name="pHostName"></param>
        /// <param name="pHostUserName"></param>
        /// <param name="pHostPassword"></param>
        /// <param name="pHostSshHostKey"></param>
        /// <param name="pSshHostPrivateKey"></param>
        /// <param name="pWinSCPExecutableLocation"></param>
        public SFTPFileSizeGroper(String pHostName, String pHostUserName, String pHostPassword, String pHostSshHostKey, String pSshHostPrivateKey, String pWinSCPExecutableLocation)
        {
            HostName = pHostName;
            HostUserName = pHostUserName;
            HostPassword = pHostPassword;
            HostSshHostKey = pHostSshHostKey;
            HostSshPrivateKey = pSshHostPrivateKey;
            WinSCPExecutableLocation = pWinSCPExecutableLocation;
        }

        /// <summary>
        /// Method GetFileSize
        /// </summary>
        /// <returns></returns>
        public String GetFileSize()
        {
            bool checkFilePath = true;
            if ( AreRequiredInputsAvailable(checkFilePath) ) 
                return WinSCPImpl.GetFileSize(FilePath, HostName, HostUserName, HostPassword, HostSshHostKey, HostSshPrivateKey, WinSCPExecutableLocation).ToString();
            else
                throw new InvalidOperationException("One or More required inputs for this method are unavailable. Please check.");
        }

        /// <summary>
        /// Method GetFileSize
        /// </summary>
        /// <param name="pFilePath"></param>
        /// <returns></returns>
        public String GetFileSize(string pFilePath)
        {
            bool checkFilePath = false;
            if ( AreRequiredInputsAvailable(checkFilePath) && !string.IsNullOrEmpty(pFilePath)) 
                return WinSCPImpl.GetFileSize(pFilePath, HostName, HostUserName, HostPassword, HostSshHostKey, HostSshPrivateKey, WinSCPExecutableLocation).ToString();
            else
                throw new InvalidOperationException("One or More required inputs for this method are unavailable. Please check.");
        }

        /// <summary>
        /// Gets File LastWriteTime
        /// </summary>
        /// <returns></returns>
        public String GetFileLastWriteTime()
        {
            bool checkFilePath = true;
            if (AreRequiredInputsAvailable(checkFilePath))
                return WinSCPImpl.GetFileLastWriteTime(FilePath, HostName, HostUserName, HostPassword, HostSshHostKey, HostSshPrivateKey, WinSCPExecutableLocation).ToString();
            else
                throw new InvalidOperationException("One or More required inputs for this method are unavailable. Please check.");
        }

        /// <summary>
        /// Gets File LAst Write Time
        /// </summary>
        /// <param name="pFilePath"></param>
        /// <returns></returns>
        public string GetFileLastWriteTime(string pFilePath)
        {
            bool checkFilePath = false;
            if (AreRequiredInputsAvailable(checkFilePath) && !string.IsNullOrEmpty(pFilePath))
                return WinSCPImpl.GetFileLastWriteTime(pFilePath, HostName, HostUserName, HostPassword, HostSshHostKey, HostSshPrivateKey, WinSCPExecutableLocation).ToString();
            else
                throw new InvalidOperationException("One or More required inputs for this method are unavailable. Please check.");
        }

        /// <summary>
        /// Method ToString
        /// </summary>
        /// <returns></returns>
        public String ToString()
        {
            System.Text.StringBuilder lSb = new System.Text.StringBuilder();
            lSb.AppendLine();
            lSb.AppendLine("FilePath: " + FilePath);
            lSb.AppendLine("HostName: " + HostName);
            lSb.AppendLine("HostUserName: " + HostUserName);
            lSb.AppendLine("HostPassword: " + (string.IsNullOrEmpty(HostPassword) ? "" : "********"));
            lSb.AppendLine("HostSshHostKey: " + HostSshHostKey);
            lSb.AppendLine("HostSshPrivateKey: " + HostSshPrivateKey);
            lSb.AppendLine("WinSCPExecutableLocation: " + WinSCPExecutableLocation);
            lSb.AppendLine();
            return lSb.ToString();
        }

        private bool AreRequiredInputsAvailable(bool pCheckFilePath)
        {
            bool lAreInputsAvailable = true;
            if (pCheckFilePath)
            {
                if (string.IsNullOrEmpty(FilePath) ||
                    string.IsNullOrEmpty(HostName) ||
                    string.IsNullOrEmpty(HostUserName) ||
                    string.IsNullOrEmpty(HostPassword) ||
                    string.IsNullOrEmpty(HostSshHostKey) ||
                    string.IsNullOrEmpty(HostSshPrivateKey) ||
                    string.IsNullOrEmpty(WinSCPExecutableLocation))
                {
                    lAreInputsAvailable = false;
                }
            }
            else
            {
                if (string.IsNullOrEmpty(HostName) ||
                    string.IsNullOrEmpty(HostUserName) ||
                    string.IsNullOrEmpty(HostPassword) ||
                    string.IsNullOrEmpty(HostSshHostKey) ||
                    string.IsNullOrEmpty(HostSshPrivateKey) ||
                    string.IsNullOrEmpty(WinSCPExecutableLocation))
                {
                    lAreInputsAvailable = false;
                }
            }
            return lAreInputsAvailable;
        }
    }
}
