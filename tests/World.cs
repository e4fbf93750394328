// Test helper: runs the app as the player does (main scene from stubs/Player/scenes) with the web
// server stand-in in-process, and gives each test a fresh device and a fresh process state.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class World
{
    public static readonly string Root = FindRoot();
    public static readonly string Uploads = Path.Combine(Path.GetTempPath(), "game-tests-uploads-" + Guid.NewGuid().ToString("N").Substring(0, 6));
    public static readonly List<string> Log = new List<string>();
    public static Player.Shell Shell;
    static Microsoft.AspNetCore.Builder.WebApplication server;
    static List<(FieldInfo f, object v)> statics;

    static string FindRoot()
    {
        var d = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(d, "stubs", "Player", "scenes"))) d = Path.GetDirectoryName(d);
        return d;
    }

    // A fresh start of the app: new process statics, a new (or the given) data folder, the scene loaded.
    public static Player.Shell Start(string scene = "main", string dataFolder = null, params string[] before)
    {
        if (server == null)
        {
            server = ServerHost.Start(0, Uploads);
            var proxy = new WebProxy(server.Urls.First());
            HttpClient.DefaultProxy = proxy;
            WebRequest.DefaultWebProxy = proxy;
            statics = typeof(GUIController).Assembly.GetTypes().Concat(typeof(iTween).Assembly.GetTypes())
                .Where(t => !t.ContainsGenericParameters && !(t.Namespace ?? "").StartsWith("UnityEngine"))
                .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Where(f => !f.IsLiteral && !f.IsInitOnly).Select(f => (f, f.GetValue(null))).ToList();
        }
        foreach (var (f, v) in statics) f.SetValue(null, v);
        Host.DataFolder = dataFolder;
        Host.Reset();
        Log.Clear();
        Host.Log = l => { lock (Log) Log.Add(l); };
        Shell = new Player.Shell(Path.Combine(Root, "stubs", "Player", "scenes"));
        foreach (var b in before) Shell.Exec(b);
        Shell.Load(scene);
        Host.Frames(5);
        return Shell;
    }

    // Runs frames until the condition holds (real time bounds the wait for the server).
    public static bool Until(Func<bool> done, double seconds = 20)
    {
        var sw = Stopwatch.StartNew();
        while (!done())
        {
            if (sw.Elapsed.TotalSeconds > seconds || Host.QuitRequested) return false;
            Host.Frame();
        }
        return true;
    }

    public static GameObject Find(string path) => Shell.Find(path, false);
    public static T Get<T>(string path) where T : Component => Shell.Find(path).GetComponent<T>();
    public static bool Active(string path) { var g = Find(path); return g != null && g.activeInHierarchy; }
    public static bool Logged(string text) { lock (Log) return Log.Any(l => l.Contains(text)); }
    public static void Do(params string[] commands) { foreach (var c in commands) Shell.Exec(c); }

    // Starts the main scene and opens the Heart model from the home canvas.
    public static Player.Shell OpenModel(string dataFolder = null)
    {
        Start("main", dataFolder);
        Assert.True(Until(() => Active("/HomeCanvas")), "home canvas");
        Do("press /HomeCanvas/ModelsPanel/Content/Heart");
        Assert.True(Until(() => Active("/PanelsCanvas") && Find("/ARObject").transform.childCount > 0, 30), "model loaded");
        Host.Frames(5);
        return Shell;
    }
}
