using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh device per test: its own persistent data folder and Parse database file, a new player
/// with no objects, and the app's statics as at a new start.
/// </summary>
public abstract class AppTest : IDisposable
{
    protected readonly string Dir;

    protected AppTest()
    {
        Dir = Directory.CreateTempSubdirectory("apptest").FullName;
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Dir, "device"));
        Environment.SetEnvironmentVariable("PARSE_DATA", Path.Combine(Dir, "db.json"));
        // Web requests stay on this machine; a test that serves content points this at its server.
        Environment.SetEnvironmentVariable("UNITY_WWW_BASE", "http://127.0.0.1:9");
        Parse.StandIn.ParseServer.Reload();
        UnityEngine.StandIn.Network.Online = true;
        Quit();
    }

    /// <summary>Ends the app as the device does: no objects left, the app's statics as new.</summary>
    protected static void Quit()
    {
        Host.Reset();
        ((Dictionary<Type, MonoBehaviour>)typeof(HardCoreSingleton).GetField("sSingleton", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        App.UserInfo = null;
        App.PullList = null;
    }

    /// <summary>Loads the example's scene as the player does at launch and lets it settle.</summary>
    protected static void StartApp()
    {
        SceneManager.Register(0, "Main", Scene.Build);
        Host.Build(Scene.Build);
        Host.Run(1f);
    }

    /// <summary>Plays frames until the condition holds (web answers arrive in real time), or fails.</summary>
    protected static void RunUntil(Func<bool> done, float seconds = 10f)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (!done()) {
            Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out");
            Host.Step(1f / 30f);
            System.Threading.Thread.Sleep(2);
        }
    }

    /// <summary>Types the example's commands, one a line.</summary>
    protected static void Do(params string[] commands)
    {
        foreach (string c in commands) Program.Execute(c);
    }

    /// <summary>Writes the Parse database file the backend reads at its first request.</summary>
    protected void Seed(params string[] classes)
    {
        File.WriteAllText(Path.Combine(Dir, "db.json"), "{" + string.Join(",", classes) + "}");
    }

    protected static string Date(DateTime d)
    {
        return "{\"__type\":\"Date\",\"iso\":\"" + d.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture) + "Z\"}";
    }

    /// <summary>A shop customer: verified, with a subscription ending on the date given.</summary>
    protected static string Customer(int customerId, DateTime subscriptionEnd)
    {
        return "{\"objectId\":\"c" + customerId + "\",\"customerId\":" + customerId + ",\"name\":\"Ann Reader\",\"verified\":true,\"subscriptionEndDate\":" + Date(subscriptionEnd) + "}";
    }

    protected static string Item(string diamondNo, string publisher, string title, string category, DateTime ship)
    {
        return "{\"objectId\":\"" + diamondNo + "\",\"diamondNo\":\"" + diamondNo + "\",\"stockNo\":\"STK" + diamondNo + "\",\"publisher\":\"" + publisher
            + "\",\"mainDesc\":\"" + title + "\",\"fullTitle\":\"" + title + "\",\"category\":\"" + category + "\",\"issueNo\":\"1\",\"shipDate\":" + Date(ship) + "}";
    }

    protected static string Class(string name, params string[] objects) { return "\"" + name + "\":[" + string.Join(",", objects) + "]"; }

    protected static T Find<T>(string name) { return GameObject.Find(name).GetComponent<T>(); }

    protected static string Text(string name) { return Find<UnityEngine.UI.Text>(name).text; }

    public void Dispose()
    {
        Host.Reset();
        UnityEngine.StandIn.Network.Online = true;
        try { Directory.Delete(Dir, true); } catch (IOException) { }
    }
}
