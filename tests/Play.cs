// What the tests share: a fresh game on its own data folder, typed commands as the start takes
// them, song files made for a test, and a look at the loaded scene. The engine stand-in is one
// static world, so the tests run one at a time.
using System;
using System.Diagnostics;
using System.IO;
using NAudio.Wave;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
    /// <summary>A fresh game on a new data folder, in the menu.</summary>
    public static string Start(int seed = 1)
    {
        string data = Path.Combine(Path.GetTempPath(), "runner-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(data, "Songs"));
        UnityEngine.Random.InitState(seed);
        Example.Host.Start(data);
        Engine.Run(0.1f);
        return data;
    }

    /// <summary>The same data folder started again, as a new start of the program would.</summary>
    public static void Restart(string data)
    {
        PlayerPrefs.Save();
        Example.Host.Start(data);
        Engine.Run(0.1f);
    }

    /// <summary>The start run as a program of its own on the data folder; returns what it printed.</summary>
    public static string Program(string data, params string[] commands)
    {
        string dll = Path.Combine(AppContext.BaseDirectory, "Example.dll");
        var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
        start.ArgumentList.Add(dll);
        start.ArgumentList.Add(data);
        using Process p = Process.Start(start);
        p.StandardInput.Write(string.Join("\n", commands) + "\n");
        p.StandardInput.Close();
        string output = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        return output;
    }

    /// <summary>Runs the commands; returns what they printed.</summary>
    public static string Do(params string[] commands)
    {
        var output = new StringWriter();
        foreach (string c in commands) Example.Host.Execute(c, output);
        return output.ToString();
    }

    public static GameObject Find(string name) => Example.Host.Find(name);
    public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();
    public static string Text(string name) => Find(name).GetComponent<UnityEngine.UI.Text>().text;

    /// <summary>A kick drum every period seconds: a 60 Hz thump that dies away in 0.1 s.</summary>
    public static float Kick(double t, double period = 0.5)
    {
        double k = t % period;
        return (float)(0.8 * Math.Sin(2 * Math.PI * 60 * k) * Math.Exp(-k * 30));
    }

    /// <summary>Writes a mono 22.05 kHz WAV file of the signal.</summary>
    public static string Wav(string folder, string name, float seconds, Func<double, float> signal)
    {
        Directory.CreateDirectory(folder);
        string path = Path.Combine(folder, name);
        const int rate = 22050;
        var samples = new float[(int)(seconds * rate)];
        for (int i = 0; i < samples.Length; i++) samples[i] = signal((double)i / rate);
        using (var w = new WaveFileWriter(path, new WaveFormat(rate, 16, 1))) w.WriteSamples(samples, 0, samples.Length);
        return path;
    }

    /// <summary>No exception was logged since the game started.</summary>
    public static void NoErrors() => Assert.Empty(Engine.exceptions);
}
