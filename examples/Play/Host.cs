// The start: plays the engine's part for the game and no more. It registers the scenes, calls the
// game's entry point, creates HHH.Program and runs frames of 1/60 s, reading one command a line
// from stdin and printing the screen after each (see README).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Godot;
using Godot.NativeInterop;

namespace Play
{
	public class Game
	{
		public const double FrameTime = 1.0 / 60;
		public static readonly string[] Actions =
			["up", "down", "left", "right", "leftShift", "scrollUp", "scrollDown", "E", "M", "H", "P", "O", "esc", "1", "2", "3", "leftClick"];

		private static bool started;

		/// <summary>What the game's entry point returned; it is called once per process.</summary>
		public static bool EntryPointResult { get; private set; }

		public HHH.Program Tree { get; }
		public bool Running { get; private set; } = true;

		public Game()
		{
			if (!started)
			{
				started = true;
				Scenes.Register();
				EntryPointResult = CallEntryPoint();
			}
			foreach (var action in Actions) Input.ActionRelease(action);
			Engine.TimeScale = 1;
			Tree = new HHH.Program();
			// _Initialize is async and never completes during play, so it runs outside any caller's
			// synchronization context (a test runner's would wait for it), as it does in the engine.
			var context = SynchronizationContext.Current;
			SynchronizationContext.SetSynchronizationContext(null);
			Tree._Initialize();
			SynchronizationContext.SetSynchronizationContext(context);
		}

		private static unsafe bool CallEntryPoint()
		{
			var entry = typeof(HHH.Program).Assembly.GetType("GodotPlugins.Game.Main")
				.GetMethod("InitializeFromGameProject", BindingFlags.NonPublic | BindingFlags.Static);
			var init = (delegate* unmanaged<IntPtr, IntPtr, IntPtr, int, godot_bool>)entry.MethodHandle.GetFunctionPointer();
			return init(IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, 0) == godot_bool.True;
		}

		public void Frames(int count)
		{
			for (int i = 0; i < count && Running; i++) Running = Tree.RunFrame(FrameTime);
		}

		/// <summary>Runs one command and returns the screen after it.</summary>
		public string Run(string command)
		{
			string word = command.Trim().Split(' ')[0];
			string rest = command.Trim()[word.Length..].Trim();
			string[] args = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			switch (word)
			{
				case "hold":
					foreach (var held in args[..^1]) Input.ActionPress(held);
					Frames(int.Parse(args[^1]));
					foreach (var held in args[..^1]) Input.ActionRelease(held);
					Frames(1);
					break;
				case "wait":
					Frames(int.Parse(rest));
					break;
				case "set":
					if (Tree.Root.GetNodeOrNull(rest[..rest.LastIndexOf(' ')]) is not Godot.Range range) return $"No range at {rest}\n";
					range.Value = double.Parse(args[^1], CultureInfo.InvariantCulture);
					Frames(1);
					break;
				case "press" or "rightclick" or "doubleclick" or "hover" or "tree":
					var node = Tree.Root.GetNodeOrNull(rest);
					if (node == null) return $"No node at {rest}\n";
					if (word == "tree") return string.Concat(node.GetChildren().Select(c => $"{c.Name} ({c.GetType().Name})\n"));
					if (word == "press") node.EmitSignal("pressed");
					else if (word == "hover" && node is Control control) Tree.Root.HoverControl(control);
					else if (node is CollisionObject2D area) Click(area, word == "rightclick"
						? new InputEventAction { Action = "rightClick", Pressed = false }
						: new InputEventMouseButton { DoubleClick = true, Pressed = true });
					Frames(1);
					break;
				case var action when Actions.Contains(action):
					Input.ActionPress(action);
					Frames(1);
					Input.ActionRelease(action);
					Frames(1);
					break;
				default:
					return $"Unknown command: {command}\n";
			}
			return Screen();
		}

		private void Click(CollisionObject2D area, InputEvent mouseInput)
		{
			try { area._InputEvent(Tree.Root, mouseInput, 0); }
			catch (Exception e) { Console.Error.WriteLine(e); }
		}

		/// <summary>The text of every visible label, and the path (and text) of every visible button.</summary>
		public string Screen()
		{
			var screen = new StringBuilder();
			void Show(Node node)
			{
				if (node is CanvasItem item && item.IsVisibleInTree())
				{
					if (node is Label { Text: not "" } label) screen.AppendLine(label.Text);
					if (node is BaseButton) screen.AppendLine($"[{node.GetPath()}]" + (node is Button { Text: not "" } button ? " " + button.Text : ""));
				}
				foreach (var child in node.GetChildren()) Show(child);
			}
			Show(Tree.Root);
			return screen.ToString();
		}

		private static void Main()
		{
			var game = new Game();
			Console.Write(game.Screen());
			string line;
			while (game.Running && (line = Console.ReadLine()) != null)
			{
				Console.WriteLine("> " + line);
				Console.Write(game.Run(line));
			}
			if (!game.Running) Console.WriteLine("The game has quit.");
		}
	}
}
