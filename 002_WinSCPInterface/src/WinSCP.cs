using System;
using System.Linq;
using System.Text;
using WinSCP;
using System.Runtime.InteropServices;

namespace WinSCP_Interface
{
    /// <summary>
    /// AutoDual exposes the public methods to COM callers through a dual interface, so callers see
    /// the status codes as plain return values.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class WinSCP
    {

        private SessionOptions sessionOptions;
        private Session session;
        private TransferOperationResult transferResult;
        
        public WinSCP()
        {

        }



        /// <summary>
        /// Connects to the ftp via WinSCP
        /// </summary>
        /// <param name="sHostName"></param>
        /// <param name="sUsername"></param>
        /// <param name="sPassword"></param>
        /// <param name="sPort"></param>
        /// <param name="Mode"></param>
        /// <param name="Key"></param>
        /// <returns></returns>
        public int Connect(string sHostName, string sUsername, string sPassword, int sPort, string Mode, string Key)
        {
            try
            {
                
				sessionOptions = new SessionOptions
				{
				HostName = sHostName,
				UserName = sUsername,
				Password = sPassword,
				PortNumber = sPort
				};

                // The mode match is case-sensitive. Any value other than "ftp" or "scp", including
                // "FTP", leaves Protocol at the SessionOptions default.
                if (Mode.Equals("ftp")) //ftps/ftp
                {
                    sessionOptions.Protocol = Protocol.Ftp;
                }
                else if (Mode.Equals("scp")) //scp
                {
                    sessionOptions.Protocol = Protocol.Scp;
                    if (!Key.Equals(""))
                    {
                        sessionOptions.SshHostKey = Key;
                    }
                }
                else //default is sftp
                {

                    // The host key is applied to the SSH modes, SCP and this one; FTP never gets
                    // it. An empty Key leaves SshHostKey unset, and a null Key throws, which the
                    // catch turns into -1.
                    if (!Key.Equals(""))
                    {
                        sessionOptions.SshHostKey = Key;
                    }

                }
                


                // The connection is stored in the field that PutFile, GetFile, RemoveFile,
                // FileExists, ListDirectory and Dispose use. Calling those first throws, and every
                // one except Dispose reports that as its failure value; Dispose then does nothing.
                // A session from an earlier Connect is disposed first.
                session?.Dispose();
                session = new Session();
				session.Open(sessionOptions);

				// Every method here reports 0 for success and -1 for any exception.
				return 0;
            }
            catch (Exception )
            {
                return -1;
            }
        }


        /// <summary>
        /// Puts a file to FTP/FTPs/SFTP/SCP
        /// </summary>
        /// <param name="FilePath"></param>
        /// <param name="FileDest"></param>
        /// <param name="Mode"></param>
        /// <returns></returns>
        public int PutFile(string FilePath, string FileDest, string Mode)
        {
            try
            {
                
			    TransferOptions transferOptions = new TransferOptions();

                // The match is case-sensitive, and any other value falls back to Automatic. A null
                // Mode throws and returns -1.
                if (Mode.Equals("binary"))
                {
                    transferOptions.TransferMode = TransferMode.Binary;
                }else if (Mode.Equals("ascii"))
                {
                    transferOptions.TransferMode = TransferMode.Ascii;
                }
                else 
                {
                    transferOptions.TransferMode = TransferMode.Automatic;
                }




			    // The false argument keeps the local source file after upload.
			    transferResult = session.PutFiles(FilePath, FileDest, false , transferOptions );
			    // Check throws if any file in the transfer failed, so a partial failure also
			    // returns -1.
			    transferResult.Check();


                return 0;

            }
            catch (Exception )
            {
                return -1;
            }
        }

        public void Dispose()
        {
            session?.Dispose();
        }


        /// <summary>
        /// Gets a file from a FTP/FTPs/SFTP/SCP
        /// </summary>
        /// <param name="FilePath"></param>
        /// <param name="FileDest"></param>
        /// <param name="Mode"></param>
        /// <returns></returns>
        public int GetFile(string FilePath, string FileDest, string Mode)
        {
            try
            {
                TransferOptions transferOptions = new TransferOptions();

                if (Mode.Equals("binary"))
                {
                    transferOptions.TransferMode = TransferMode.Binary;
                }
                else if (Mode.Equals("ascii"))
                {
                    transferOptions.TransferMode = TransferMode.Ascii;
                }
                else
                {
                    transferOptions.TransferMode = TransferMode.Automatic;
                }




                // The false argument keeps the remote source file after download.
                transferResult = session.GetFiles(FilePath, FileDest, false, transferOptions);
                transferResult.Check();


                return 0;

            }
            catch (Exception )
            {
                return -1;
            }
        }


        /// <summary>
        /// Removes a file from FTP/FTPs/SFTP/SCP
        /// </summary>
        /// <param name="FilePath"></param>
        /// <returns></returns>
        public int RemoveFile(string FilePath)
        {
            try
            {
                RemovalOperationResult rem = session.RemoveFiles(FilePath);
                // Check turns a failed removal into an exception, so the caller gets -1.
                rem.Check();

                return 0;
            }
            catch (Exception )
            {
                return -1;
            }
        }

        /// <summary>
        /// Returns 1 if file exists
        /// Returns 0 if file doesn't exist
        /// </summary>
        /// <param name="FilePath"></param>
        /// <returns></returns>
        public int FileExists(string FilePath)
        {
            try
            {
                // 1 and 0 are answers from the server; -1 means the check itself failed.
                if (session.FileExists(FilePath))
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
               
            }
            catch (Exception )
            {
                return -1;
            }
        }


        /// <summary>
        /// Lists the directory at the given path as a ';' separated string.
        /// </summary>
        /// <param name="DirPath"></param>
        /// <returns></returns>
        public String ListDirectory(string DirPath)
        {
            try
            {
                 
                    RemoteDirectoryInfo rdi = session.ListDirectory(DirPath);
               
                        int i;
                        String temp = "";

                        // Starting at 1 drops the first listed entry. An empty or single-entry
                        // listing gives "", the same value the catch returns on failure.
                        for (i = 1; i < rdi.Files.Count; i++) // we are going to skip the parent directory. 
                        {
                            if (temp.Equals(""))
                            {
                                // The first kept entry goes in without a leading ';'; later
                                // entries are prefixed with it, e.g. "a;b;c".
                                temp = rdi.Files[i].ToString();
                            }
                            else
                            {
                                temp = temp + ";" + rdi.Files[i].ToString();
                            }

                        }

                        return temp;
               
            }
            catch (Exception )
            {
                // Callers cannot tell a failed listing from an empty one, since both return "".
                return "";
            }
            
        }



    }




}
