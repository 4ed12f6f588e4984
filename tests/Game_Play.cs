/*
 * Runs the built host program as a child process for end-to-end tests. Each instance owns a new
 * temporary data folder, passes its Settings as environment variables, writes all commands to
 * standard input at once and returns everything printed to standard output. Static helpers cut
 * that output into the screens each `show` printed, and instance helpers read the saved JSON back
 * from the data folder. Dispose deletes the folder, so a test that wraps a Game_Play in using
 * starts with no saved files. Parallel test runs are switched off for the whole assembly because
 * tests change process-wide environment variables and the engine's state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the game as a player does: the host program, its settings, commands on standard input, what it prints.
public class Game_Play : IDisposable
{
    public string Data = Path.Combine(Path.GetTempPath(), "jigsaw-test-" + Guid.NewGuid().ToString("N"));
    public Dictionary<string, string> Settings = new Dictionary<string, string>();

    /// <summary>
    /// Walks up from the test binary's folder to the first folder holding README.md. With no
    /// README.md above it, dir eventually becomes null and Path.Combine throws.
    /// </summary>
    public static string Root
    {
        get
        {
            string dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "README.md")))
                dir = Path.GetDirectoryName(dir);
            return dir;
        }
    }

    public Game_Play(bool hasContent = true)
    {
        Directory.CreateDirectory(Data);
        Settings["JIGSAW_DATA"] = Data;
        // Without content, the content setting points at a path under Data that this class never
        // creates, so the host has no content files to read.
        Settings["JIGSAW_CONTENT"] = hasContent ? Path.Combine(Root, "stubs", "content") : Path.Combine(Data, "no-server");
    }

    public string Play(params string[] commands)
    {
        // Host.dll is built next to the tests and run through the dotnet launcher. The working
        // directory is the repository root, so relative paths in commands, such as pick
        // tests/photo_wide.jpg, resolve from there.
        ProcessStartInfo info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll"));
        info.RedirectStandardInput = true;
        info.RedirectStandardOutput = true;
        info.RedirectStandardError = true;
        info.WorkingDirectory = Root;
        foreach (KeyValuePair<string, string> pair in Settings)
            info.Environment[pair.Key] = pair.Value;
        using (Process process = Process.Start(info))
        {
            // Standard error is drained asynchronously into the test's own error output. Left
            // unread while standard output is read to the end, a full error pipe could block the
            // child.
            process.ErrorDataReceived += (s, e) => { if (e.Data != null) Console.Error.WriteLine(e.Data); };
            process.BeginErrorReadLine();
            // The commands go one per line. Closing input afterwards tells the host that no
            // command follows the last one.
            process.StandardInput.WriteLine(string.Join("\n", commands));
            process.StandardInput.Close();
            // ReadToEnd returns only once the host closes its output. WaitForExit then makes sure
            // the process has ended before its files are read.
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output;
        }
    }

    // The screen as the last `show` printed it.
    public static string Last_Screen(string output)
    {
        // If the output holds no `show`, the result is empty, so Contains checks on it fail rather
        // than throw.
        int nStart = output.LastIndexOf("--- screen");
        return nStart < 0 ? string.Empty : output.Substring(nStart);
    }

    // Each `show`'s screen, in order.
    public static string[] Screens(string output)
    {
        // Skip(1) drops whatever was printed before the first marker, so screens[0] belongs to the
        // first `show`.
        return output.Split("--- screen").Skip(1).ToArray();
    }

    public static string[] With(string[] first, params string[] more)
    {
        return first.Concat(more).ToArray();
    }

    public string File_Text(string name)
    {
        return File.ReadAllText(Path.Combine(Data, name));
    }

    // The DB stand-in's file, and the only player's data in it (U/<id>).
    public JObject Db()
    {
        return JObject.Parse(File_Text("firebase-db.json"));
    }

    public static JObject User(JObject db)
    {
        // Single throws unless exactly one property sits under U.
        return (JObject)((JObject)db["U"]).Properties().Single().Value;
    }

    public JObject User()
    {
        return User(Db());
    }

    public void Dispose()
    {
        // Only IOException is swallowed, for example from a file still open, so cleanup never
        // fails a test; the folder then stays behind.
        try { Directory.Delete(Data, true); } catch (IOException) { }
    }
}
