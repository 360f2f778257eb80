/*
 * Checks that starting the game with the plug-in turns on the debug console and free-look camera,
 * after first removing its Harmony patches to show that both flags begin false.
 */
using HarmonyLib;
using UnityEngine;
using Xunit;

namespace debugunlocker.Tests
{
    public class UnlockTests : PluginTest
    {
        [Fact]
        public void Loading_the_plugin_unlocks_debug_console_and_free_look()
        {
            new Harmony("com.elnomex.debugunlocker").UnpatchAll("com.elnomex.debugunlocker");
            Assert.False(Game.DebugConsole.DebugConsoleAllowed);
            Assert.False(Object.FindFirstObjectByType<Game.FreeLookCamera>().FreeLookAllowed);

            GameHost.Start(Dir);

            Assert.True(Game.DebugConsole.DebugConsoleAllowed);
            Assert.True(Object.FindFirstObjectByType<Game.FreeLookCamera>().FreeLookAllowed);
        }
    }
}
