// The start: a console program that does the engine's part. It builds the game's scenes in code
// (Scenes*.cs), loads the boot scene and runs the frame loop on commands read from standard input,
// one a line (see Host.cs). Its argument is the data folder: Application.dataPath (with its Songs/
// folder) and persistentDataPath (PlayerPrefs) are that folder.
using System;
using System.IO;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = Path.GetFullPath(args.Length > 0 ? args[0] : "data");
            Host.Start(data);
            string line;
            while (!Host.Quit && (line = Console.ReadLine()) != null)
            {
                Host.Execute(line, Console.Out);
            }
            UnityEngine.PlayerPrefs.Save();
            return 0;
        }
    }
}
