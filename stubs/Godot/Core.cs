// Stand-in for the Godot engine: objects, signals, variants, printing, randomness, input and the
// engine entry points (own code, written from the game's calls; not Godot's sources).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Godot
{
	public enum Error { Ok, Failed }

	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public sealed class ExportAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class GlobalClassAttribute : Attribute { }

	public static class GD
	{
		private static Random random = new();

		public static void Print(params object[] what) => Console.WriteLine(string.Concat(what));
		public static void PrintErr(params object[] what) => Console.Error.WriteLine(string.Concat(what));
		/// <summary>
		/// GD.Seed folds the 64-bit seed into an int for System.Random. A seed here does not
		/// reproduce the numbers Godot's own generator gives for it.
		/// </summary>
		public static void Seed(ulong seed) => random = new Random((int)(seed ^ (seed >> 32)));
		public static uint Randi() => (uint)random.NextInt64(0, 1L << 32);
		public static float Randf() => random.NextSingle();
		public static int RandRange(int from, int to) => random.Next(from, to + 1);
		public static T Load<T>(string path) where T : class => ResourceLoader.Load<T>(path);

		/// <summary>Runs an engine callback; an exception is printed and play goes on.</summary>
		internal static void Guard(Action callback)
		{
			try { callback(); }
			catch (Exception e) { PrintErr(e); }
		}
	}

	public class RandomNumberGenerator : RefCounted
	{
		private Random random = new();
		private ulong seed;

		public ulong Seed
		{
			get => seed;
			set { seed = value; random = new Random((int)(value ^ (value >> 32))); }
		}

		public uint Randi() => (uint)random.NextInt64(0, 1L << 32);
	}

	public class GodotObject
	{
		private readonly Dictionary<string, List<Action>> signals = new();
		private readonly Dictionary<string, Variant> meta = new();

		public virtual void _Notification(int what) { }

		public static bool IsInstanceValid(GodotObject instance) => instance != null && instance is not Node { Freed: true };

		public void SetMeta(StringName name, Variant value) => meta[name] = value;
		public Variant GetMeta(StringName name, Variant @default = default) =>
			meta.TryGetValue(name, out var value) ? value : @default;

		/// <summary>
		/// The flags are ignored, and connecting the same callable twice adds it twice, so it runs
		/// twice per emission. Godot rejects a duplicate connection with an error.
		/// </summary>
		public Error Connect(StringName signal, Callable callable, uint flags = 0)
		{
			AddSignalHandler(signal, callable.Delegate);
			return Error.Ok;
		}

		/// <summary>
		/// The arguments are dropped because handlers here take none. Godot passes them to each
		/// connected callable.
		/// </summary>
		public Error EmitSignal(StringName signal, params Variant[] args)
		{
			if (signals.TryGetValue(signal, out var handlers))
				foreach (var handler in handlers.ToArray())
					GD.Guard(handler);
			return Error.Ok;
		}

		public SignalAwaiter ToSignal(GodotObject source, StringName signal) => new(source, signal);

		internal void AddSignalHandler(string signal, Action handler)
		{
			if (!signals.TryGetValue(signal, out var handlers)) signals[signal] = handlers = new();
			handlers.Add(handler);
		}

		internal void RemoveSignalHandler(string signal, Action handler)
		{
			if (signals.TryGetValue(signal, out var handlers)) handlers.Remove(handler);
		}
	}

	public class RefCounted : GodotObject { }

	public sealed class StringName
	{
		private readonly string name;

		public StringName(string name) { this.name = name ?? ""; }

		public static implicit operator StringName(string from) => new(from);
		public static implicit operator string(StringName from) => from?.name;
		public static bool operator ==(StringName a, StringName b) => a?.name == b?.name;
		public static bool operator !=(StringName a, StringName b) => !(a == b);
		public override bool Equals(object obj) => obj is StringName other && other.name == name;
		public override int GetHashCode() => name.GetHashCode();
		public override string ToString() => name;
	}

	public sealed class NodePath
	{
		private readonly string path;

		public NodePath(string path) { this.path = path ?? ""; }

		public static implicit operator NodePath(string from) => new(from);
		public static implicit operator string(NodePath from) => from?.path;
		public override string ToString() => path;
	}

	public readonly struct Variant
	{
		private readonly object value;

		private Variant(object value) { this.value = value; }

		public object Obj => value;
		public T As<T>() => value is T t ? t : default;

		public static implicit operator Variant(float from) => new(from);
		public static implicit operator Variant(Vector2 from) => new(from);
		public static implicit operator Variant(GodotObject from) => new(from);
	}

	public readonly struct Callable
	{
		private Callable(Action action) { Delegate = action; }

		public Action Delegate { get; }
		public static Callable From(Action action) => new(action);
	}

	/// <summary>Completes the first time the source emits the signal.</summary>
	public class SignalAwaiter : INotifyCompletion
	{
		private Action continuation;

		public SignalAwaiter(GodotObject source, StringName signal)
		{
			void OnSignal()
			{
				source.RemoveSignalHandler(signal, OnSignal);
				IsCompleted = true;
				continuation?.Invoke();
			}
			source.AddSignalHandler(signal, OnSignal);
		}

		public bool IsCompleted { get; private set; }
		public SignalAwaiter GetAwaiter() => this;
		/// <summary>
		/// GetResult is always empty here, while Godot's awaiter gives the arguments the signal was
		/// emitted with.
		/// </summary>
		public Variant[] GetResult() => [];
		public void OnCompleted(Action continuation) => this.continuation = continuation;
	}

	public static class Engine
	{
		internal static double LastDelta;

		public static double TimeScale { get; set; } = 1;
		/// <summary>
		/// This is the reciprocal of the last frame's delta, so a 1/60 s frame gives 60. Godot
		/// instead counts the frames drawn over the past second.
		/// </summary>
		public static double GetFramesPerSecond() => LastDelta > 0 ? 1 / LastDelta : 0;
	}

	public static class DisplayServer
	{
		public enum WindowMode { Windowed, Minimized, Maximized, Fullscreen, ExclusiveFullscreen }

		public static void WindowSetMode(WindowMode mode, int windowId = 0) { }
	}

	/// <summary>A press or release made between two frames is "just" during the next frame only.</summary>
	public static class Input
	{
		private static readonly HashSet<string> pressed = new();
		private static HashSet<string> pendingPresses = new(), pendingReleases = new();
		private static HashSet<string> justPressed = new(), justReleased = new();

		/// <summary>
		/// Any name counts as an action here, and exactMatch is ignored. Godot reports an error for
		/// an action missing from the input map and returns false.
		/// </summary>
		public static bool IsActionPressed(StringName action, bool exactMatch = false) => pressed.Contains(action);
		public static bool IsActionJustPressed(StringName action, bool exactMatch = false) => justPressed.Contains(action);
		public static bool IsActionJustReleased(StringName action, bool exactMatch = false) => justReleased.Contains(action);

		public static void ActionPress(StringName action, float strength = 1f)
		{
			if (pressed.Add(action)) pendingPresses.Add(action);
		}

		public static void ActionRelease(StringName action)
		{
			if (pressed.Remove(action)) pendingReleases.Add(action);
		}

		internal static void BeginFrame()
		{
			(justPressed, pendingPresses) = (pendingPresses, new());
			(justReleased, pendingReleases) = (pendingReleases, new());
		}
	}

	public class InputEvent : Resource
	{
		public virtual bool IsActionReleased(StringName action, bool exactMatch = false) => false;
	}

	public class InputEventAction : InputEvent
	{
		public StringName Action { get; set; } = "";
		public bool Pressed { get; set; }

		public override bool IsActionReleased(StringName action, bool exactMatch = false) => Action == action && !Pressed;
	}

	public class InputEventMouseButton : InputEvent
	{
		public bool DoubleClick { get; set; }
		public bool Pressed { get; set; }
	}
}

namespace Godot.Collections
{
	public sealed class Array<T> : IList<T>, IReadOnlyList<T>
	{
		private readonly List<T> items;

		public Array() { items = new(); }
		public Array(IEnumerable<T> collection) { items = new(collection); }

		public T this[int index] { get => items[index]; set => items[index] = value; }
		public int Count => items.Count;
		public bool IsReadOnly => false;

		/// <summary>
		/// An empty array gives default with no message, whereas Godot prints an error before
		/// returning null.
		/// </summary>
		public T PickRandom() => items.Count == 0 ? default : items[(int)(GD.Randi() % items.Count)];
		public void Add(T item) => items.Add(item);
		public void Clear() => items.Clear();
		public bool Contains(T item) => items.Contains(item);
		public void CopyTo(T[] array, int arrayIndex) => items.CopyTo(array, arrayIndex);
		public int IndexOf(T item) => items.IndexOf(item);
		public void Insert(int index, T item) => items.Insert(index, item);
		public bool Remove(T item) => items.Remove(item);
		public void RemoveAt(int index) => items.RemoveAt(index);
		public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
	}
}

namespace Godot.NativeInterop
{
	public enum godot_bool : byte { False = 0, True = 1 }

	public static class NativeFuncs
	{
		public static void Initialize(IntPtr unmanagedCallbacks, int unmanagedCallbacksSize) { }
	}

	public class GodotDllImportResolver
	{
		public GodotDllImportResolver(IntPtr godotDllHandle) { }

		/// <summary>The stand-in has no engine library, so nothing is resolved here.</summary>
		public IntPtr OnResolveDllImport(string libraryName, Assembly assembly, System.Runtime.InteropServices.DllImportSearchPath? searchPath) => IntPtr.Zero;
	}
}

namespace Godot.Bridge
{
	public struct ManagedCallbacks
	{
		public static void Create(IntPtr outManagedCallbacks) { }
	}

	public static class ScriptManagerBridge
	{
		internal static readonly Dictionary<string, Type> ScriptClasses = new();

		public static void LookupScriptsInAssembly(Assembly assembly)
		{
			foreach (var type in assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(GodotObject)) && !t.IsAbstract))
				ScriptClasses[type.Name] = type;
		}
	}
}
