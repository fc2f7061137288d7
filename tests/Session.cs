using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>The example program started on a fresh data folder, its printed lines captured.</summary>
    public sealed class Session : IDisposable
    {
        readonly StringWriter output = new StringWriter();
        public readonly string Data;
        public Game Game { get; private set; }

        public Session(string data = null, string resolution = null)
        {
            Data = data ?? Path.Combine(Path.GetTempPath(), "genie-tests-" + Guid.NewGuid().ToString("N"));
            Host.Output = output;
            Game = new Game(Data, resolution);
        }

        /// <summary>Runs the commands and returns what they printed.</summary>
        public string Do(params string[] commands)
        {
            var mark = output.GetStringBuilder().Length;
            foreach (var c in commands) Game.Execute(c);
            return output.ToString().Substring(mark);
        }

        /// <summary>Starts the program again on the same data folder.</summary>
        public void Restart() { Game = new Game(Data); }

        public string Printed { get { return output.ToString(); } }
        public GameObject Find(string path) { return Game.Find(path); }
        public T Get<T>(string path) where T : Component { return Find(path).GetComponent<T>(); }

        /// <summary>The loaded scenes in load order, comma separated.</summary>
        public static string Scenes()
        {
            return string.Join(",", Enumerable.Range(0, UnityEngine.SceneManagement.SceneManager.sceneCount).Select(i => UnityEngine.SceneManagement.SceneManager.GetSceneAt(i).name));
        }

        public const string Level1Button = "Canvas/ScrollView/Content/Section0/Level1";

        /// <summary>From the title (going back to it first) to the given level of section 0, the Genie at its start.</summary>
        public Session Play(string level = "Level1")
        {
            if (Find("Canvas/StartButton") == null)
            {
                UnityEngine.SceneManagement.SceneManager.LoadScene(0);
                Do("wait 0.1");
            }
            Do("click Canvas/StartButton", "wait 0.3", "click Canvas/ScrollView/Content/Section0/" + level, "wait 0.3");
            return this;
        }

        /// <summary>Tap to start, fall into the jar, tap to launch and leave the jar.</summary>
        public Session Launch()
        {
            Do("tap", "enter Genie Jar", "tap", "exit Genie Jar");
            return this;
        }

        /// <summary>Ends the session; a script exception the engine logged on the way fails the test.</summary>
        public void Dispose()
        {
            var exceptions = Host.ExceptionCount;
            Host.Reset();
            Host.Output = Console.Out;
            try { Directory.Delete(Data, true); } catch (IOException) { }
            Assert.True(exceptions == 0, output.ToString());
        }
    }
}
