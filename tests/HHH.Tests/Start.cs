using System.Linq;
using Godot;
using HHH;
using Play;
using Xunit;

// The game keeps its host, input and time scale in static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HHH.Tests
{
	/// <summary>Starts the game the way examples/Play does.</summary>
	public static class Start
	{
		public const string DebugWorldButton = "/root/Root/UI/MainMenu/DebugWorldButton";
		public const string Page = "UI/AvatarMenu/InventoryPage";
		public const string PageButtons = Page + "/InteractionButtonsContainerBackground/InteractionButtonsContainer";
		public const string FirstSlot = "/root/Root/" + Page + "/InventorySlotsContainer/InventorySlot";
		public const string MenuButtons = "UI/InteractionMenu/InteractionButtonsContainerBackground/InteractionButtonsContainer";

		/// <summary>The main menu is up; the world has the given seed, whose chunks around the camp (8, 5) are all land.</summary>
		public static Game Game(uint seed = 6)
		{
			GD.Seed(seed);
			var game = new Game();
			Inject<WorldGenerator>().ChangeWorld(new Vector2I(64, 64), seed);
			return game;
		}

		/// <summary>Debug World pressed, then the given frames.</summary>
		public static Game DebugWorld(uint seed = 6, int frames = 1)
		{
			var game = Game(seed);
			game.Run("press " + DebugWorldButton);
			game.Frames(frames - 1);
			return game;
		}

		public static T Inject<T>() => Program.Inject<T>();

		public static T Node<T>(this Game game, string path) where T : class => game.Tree.Root.GetNode<T>("Root/" + path);

		public static HumanoidController Subject => Inject<Avatar>().Subject;

		public static Vector2I Chunk(Vector2 position) => Utils.TileToChunk(Utils.PixelToTile(position));

		/// <summary>The buttons an interaction container holds, left once the frame's queued frees are done.</summary>
		private static Node[] LiveButtons(Game game, string container) =>
			game.Node<Node>(container).GetChildren().Where(b => !b.IsQueuedForDeletion()).ToArray();

		private static string InteractionName(Node button) => button.GetMeta("Interaction").As<Interaction>().Name;

		/// <summary>The buttons an interaction container holds, by the name of their interaction.</summary>
		public static string[] Buttons(this Game game, string container) =>
			LiveButtons(game, container).Select(InteractionName).ToArray();

		/// <summary>Presses the button of the named interaction in a container.</summary>
		public static string PressInteraction(this Game game, string container, string name) =>
			game.Run("press " + LiveButtons(game, container).First(b => InteractionName(b) == name).GetPath());
	}
}
