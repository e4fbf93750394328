// Stands in for Unity's player executable: `Player <scene-file> [data-folder] [command...]` loads the
// scene, runs the commands given (device settings such as "set - Host.Internet false"), starts the
// app, then runs the command lines read from standard input.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

if (args.Length < 1) { Console.Error.WriteLine("usage: Player <scene-file> [data-folder] [command...]"); return 2; }
CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
if (args.Length > 1) Host.DataFolder = Path.GetFullPath(args[1]);
Host.Reset();
var shell = new Player.Shell(Path.GetDirectoryName(Path.GetFullPath(args[0])));
shell.Load(args[0]);
foreach (var c in args.Skip(2)) shell.Exec(c);
shell.Frames(5);
string line;
while (!shell.Quit && !Host.QuitRequested && (line = Console.ReadLine()) != null)
{
    Host.Log("> " + line);
    shell.Exec(line);
    shell.Frames(1);
}
return 0;
