/*
 * Builds a groper from the first six arguments and sets its FilePath to the seventh. It then
 * prints the settings, then the size and last write time of FilePath through the parameterless
 * calls. Each further argument is read through the path overloads on the same object. Print wraps
 * every call, so a failing path prints its error and the remaining paths still run.
 */
using System;

namespace SFTPFileSizeGroper.Example
{
    /// <summary>
    /// Prints the settings, then the size and last write time of each remote file named on the command line.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] pArgs)
        {
            if (pArgs.Length < 7)
            {
                Console.WriteLine("usage: HOST USER PASSWORD HOSTKEY KEYFILE WINSCPPATH PATH [PATH...]");
                // Exit code 2 marks a usage error. A run whose lookups all fail still returns 0,
                // because Print catches their exceptions.
                return 2;
            }
            SFTPFileSizeGroper lGroper = new SFTPFileSizeGroper(pArgs[0], pArgs[1], pArgs[2], pArgs[3], pArgs[4], pArgs[5]);
            lGroper.FilePath = pArgs[6];
            Console.Write(lGroper.ToString());
            Print(pArgs[6] + " size", () => lGroper.GetFileSize());
            Print(pArgs[6] + " last write time", () => lGroper.GetFileLastWriteTime());
            for (int lIndex = 7; lIndex < pArgs.Length; lIndex++)
            {
                string lPath = pArgs[lIndex];
                Print(lPath + " size", () => lGroper.GetFileSize(lPath));
                Print(lPath + " last write time", () => lGroper.GetFileLastWriteTime(lPath));
            }
            return 0;
        }

        private static void Print(string pLabel, Func<string> pCall)
        {
            try
            {
                Console.WriteLine(pLabel + ": " + pCall());
            }
            catch (Exception lException)
            {
                Console.WriteLine(pLabel + ": error: " + lException.Message);
            }
        }
    }
}
