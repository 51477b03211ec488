// The console start: makes main.Main and runs it through kairo.unity.AppDriver, taking commands,
// one a line, from --script FILE or standard input (see README). --save DIR sets the save folder.
using System;
using System.IO;
using kairo.unity;

string script = null;
// Reads arguments as flag-value pairs; a last flag with no value after it is ignored, because i +
// 1 must stay inside args.
for (int i = 0; i + 1 < args.Length; i += 2) {
    if (args[i] == "--save") kairo.unity.io.RecordStore.SaveFolder = args[i + 1];
    else if (args[i] == "--script") script = args[i + 1];
}

AppDriver driver = new AppDriver(new main.Main());
driver.Start();
TextReader input = script != null ? File.OpenText(script) : Console.In;
string line;
// IsEnded is checked before ReadLine, so once the driver ends no further input line is read.
while (!driver.IsEnded() && (line = input.ReadLine()) != null) {
    string[] p = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (p.Length == 0) continue;
    switch (p[0]) {
        case "frames": driver.Frames(int.Parse(p[1])); break;
        case "wait": driver.Wait(int.Parse(p[1])); break;
        // The frame count defaults to 1 and is passed first, e.g. "key 5 3" calls Frames(3, 5).
        case "key": driver.Frames(p.Length > 2 ? int.Parse(p[2]) : 1, int.Parse(p[1])); break;
        case "tap": driver.Tap(int.Parse(p[1]), int.Parse(p[2])); break;
        case "drag": driver.Drag(int.Parse(p[1]), int.Parse(p[2]), int.Parse(p[3]), int.Parse(p[4])); break;
        case "pinch": driver.Pinch(int.Parse(p[1]), int.Parse(p[2]), int.Parse(p[3])); break;
        case "answer": driver.Answer(int.Parse(p[1])); break;
        // Substring(4) cuts "text" off the trimmed line, so inner spaces survive: "text  hi there"
        // gives "hi there".
        case "text": driver.Text(line.Trim().Substring(4).Trim()); break;
        case "screen": Console.Write(driver.Screen()); break;
        // Returns at once, so the End call after the loop is not made a second time.
        case "quit": driver.End(); return;
        default: Console.WriteLine("unknown command: " + line); break;
    }
}
driver.End();
