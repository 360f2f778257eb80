// Stand-in for the BepInEx loader: the plug-in base class, its attribute and the plug-in folder.
using System;
using UnityEngine;

namespace BepInEx
{
    public abstract class BaseUnityPlugin : MonoBehaviour { }

    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID { get; }
        public string Name { get; }
        public Version Version { get; }
        public BepInPlugin(string GUID, string Name, string Version) { this.GUID = GUID; this.Name = Name; this.Version = new Version(Version); }
    }

    public static class Paths
    {
        // BepInEx/plugins under the game folder; set by the host.
        public static string PluginPath { get; set; } = "";
    }
}
