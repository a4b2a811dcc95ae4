/*
 * Connects once from the first six arguments and reads the rest as a run of commands. Each command
 * is a verb followed by a fixed number of operands, and all of them run on that one connection.
 * Every call's return value is printed beside the command's own text, and the object is disposed
 * at the end, also after a usage break.
 */
using System;

namespace WinSCP_Interface.Example
{
    /// <summary>
    /// Connects, runs each command on the one connection, printing what every call returned, and disposes.
    /// </summary>
    public static class Program
    {
        private const string Usage = "usage: MODE HOST PORT USER PASSWORD KEY [put LOCAL REMOTE TMODE | get REMOTE LOCAL TMODE | rm PATH | exists PATH | ls DIR]...";

        public static int Main(string[] args)
        {
            if (args.Length < 6 || !int.TryParse(args[2], out int port))
            {
                Console.WriteLine(Usage);
                return 2;
            }
            var winscp = new WinSCP();
            // Connect takes its arguments in a different order than the command line: host, user,
            // password, port, mode, key.
            Console.WriteLine("Connect: " + winscp.Connect(args[1], args[3], args[4], port, args[0], args[5]));
            for (int i = 6; i < args.Length; )
            {
                // arity counts the operands after the verb: 3 for put and get, 1 for rm, exists
                // and ls, and -1 for an unknown verb.
                int arity = args[i] == "put" || args[i] == "get" ? 3 : args[i] == "rm" || args[i] == "exists" || args[i] == "ls" ? 1 : -1;
                // Stops on an unknown verb or missing operands. For example, put at index 6 needs
                // indices 7 to 9, so 9 arguments stop it and 10 let it run.
                if (arity < 0 || i + arity >= args.Length)
                {
                    Console.WriteLine(Usage);
                    break;
                }
                object returned = args[i] switch
                {
                    "put" => winscp.PutFile(args[i + 1], args[i + 2], args[i + 3]),
                    "get" => winscp.GetFile(args[i + 1], args[i + 2], args[i + 3]),
                    "rm" => winscp.RemoveFile(args[i + 1]),
                    "exists" => winscp.FileExists(args[i + 1]),
                    _ => winscp.ListDirectory(args[i + 1]),
                };
                // Joins the verb and its operands from args, starting at i for arity+1 items, to
                // echo the command.
                Console.WriteLine(string.Join(" ", args, i, arity + 1) + ": " + returned);
                i += arity + 1;
            }
            winscp.Dispose();
            return 0;
        }
    }
}
