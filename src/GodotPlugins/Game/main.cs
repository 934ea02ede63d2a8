/*
 * Bootstraps the game's managed side when the engine calls the exported godotsharp_game_main_init
 * entry point. It sends the Godot assembly's native imports to the engine handle, loads the
 * engine's callback table, fills in the managed callbacks the engine will use, and registers the
 * script types found in this assembly.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Godot;
using Godot.Bridge;
using Godot.NativeInterop;
namespace GodotPlugins.Game;

internal static class Main
{
    [UnmanagedCallersOnly(EntryPoint = "godotsharp_game_main_init")]
    private static godot_bool InitializeFromGameProject(IntPtr godotDllHandle, IntPtr outManagedCallbacks, IntPtr unmanagedCallbacks, int unmanagedCallbacksSize)
        {
            try
            {
                DllImportResolver dllImportResolver = new GodotDllImportResolver(godotDllHandle).OnResolveDllImport;

                var assembly = typeof(global::Godot.GodotObject).Assembly;

                // The resolver is installed before NativeFuncs.Initialize, so that P/Invoke calls
                // made from the Godot assembly bind to the library the engine passed in.
                NativeLibrary.SetDllImportResolver(assembly, dllImportResolver);

                NativeFuncs.Initialize(unmanagedCallbacks, unmanagedCallbacksSize);

                ManagedCallbacks.Create(outManagedCallbacks);

                ScriptManagerBridge.LookupScriptsInAssembly(typeof(Main).Assembly);

                return godot_bool.True;
            }
            catch (Exception e)
            {
                // Exceptions cannot cross an UnmanagedCallersOnly boundary, so the error is logged
                // and False is returned to report that startup failed.
                Console.Error.WriteLine(e);
                return godot_bool.False;
            }
        }
}
