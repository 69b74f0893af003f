// Stand-in for BepInEx, the plugin loader: the BepInPlugin attribute, BaseUnityPlugin and its console logger.
using System;
using System.Reflection;
using UnityEngine;

namespace BepInEx
{
    /// <summary>
    /// Keeps only the name; BepInEx's attribute also exposes the guid and version as GUID and
    /// Version.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BepInPlugin : Attribute
    {
        public BepInPlugin(string guid, string name, string version)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            Logger = new Logging.ManualLogSource(GetType().GetCustomAttribute<BepInPlugin>().Name);
        }

        protected Logging.ManualLogSource Logger { get; }
    }
}

namespace BepInEx.Logging
{
    public sealed class ManualLogSource
    {
        private readonly string _sourceName;

        public ManualLogSource(string sourceName)
        {
            _sourceName = sourceName;
        }

        public void LogInfo(object data)
        {
            System.Console.WriteLine($"[Info   :{_sourceName}] {data}");
        }

        public void LogWarning(object data)
        {
            System.Console.WriteLine($"[Warning:{_sourceName}] {data}");
        }
    }
}
