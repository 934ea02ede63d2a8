using Godot;
using HHH;
using System.Linq;

/**
 * WorldGeneratorController.cs - manages the Node2D containing the terrain in the game scene.
 * Generates terrain by asking the WorldGenerator for some data and then creating the resulting
 * world with the help of assets and the ChunkGeneratorController.
 */
public partial class WorldGeneratorController : Node2D
{
    [Export] public uint Seed { get; set; }

    [Export] public int RenderDistance { get; set; }

	private WorldGenerator? worldGen;

	private Avatar? avatar;

    private WorldTime? worldTime;

	private HumanoidGenerator? humanoidGenerator;

	private ChunkGeneratorController? chunkGenController;

    private PackedScene? humanTemplate;


	// constructor
	public WorldGeneratorController(){
		// We need some services.
		worldGen = Program.Inject<WorldGenerator>();
		avatar = Program.Inject<Avatar>();
        worldTime = Program.Inject<WorldTime>();
		chunkGenController = null;
		humanoidGenerator = new HumanoidGenerator();
        humanTemplate = GD.Load<PackedScene>("res://scenes/humanoid.tscn");
	}

	// _Ready is called when the node has been created and the scene is ready to go.
	public override void _Ready() {
		// Reseed the world if a different seed is set.
		// Odd bug where ExportAttribute values are an "unknown"
		if (Seed != 0 && Seed != worldGen?.Seed) {
			worldGen?.ChangeWorld(worldGen.SizeInChunks, Seed);
		}

		chunkGenController = GetNode<ChunkGeneratorController>("Ground");
        var worldTimer = new Godot.Timer() { Name="WorldTimer", Autostart=true};
        // The timer is handed to worldTime before it enters the tree. Autostart starts it once
        // AddChild runs.
        worldTime?.InitTimer(worldTimer);        //Start the timer and set it as a child of this
        AddChild(worldTimer);
	}

	// Called before rendering a frame.
	public override void _Process(double delta) {
		// Avatar is set by this InitializeWorld method as ingame the player
		// can choose an avatar to be themselves; self management palette.
		if(avatar != null && avatar.Subject != null) {
			// The avatar's pixel position is converted to tile coordinates before rendering tiles
			// within RenderDistance around it.
			chunkGenController?.RenderAround(Utils.PixelToTile(avatar.Subject.Position), RenderDistance);
		}
	}

	// Generate the tribes and humans in a world.
	public void InitializeWorld() {
		if(humanoidGenerator != null) {
			// Generate 1 human.
			var humans = humanoidGenerator.GenerateHumanoidPopulation(1);
			// The single generated human forms a tribe at chunk (8, 5).
			var tribe = new Tribe(humans.ToArray(), new(8, 5));
			// Test spawn avatar.
			if (tribe.Leader != null && avatar != null) {
				SpawnAvatar(tribe.Leader, tribe.Chunk);
				avatar.Tribe = tribe;
			}
            // Sets the clock to 59 in the first field with the hour one before equatorial sunrise,
            // keeping the current day and year.
            worldTime?.SetTime(59, worldTime.EquatorSunrise-1, worldTime.Day, worldTime.Year);
		}
	}

	// Adds the avatar to the scene.
	private void SpawnAvatar(Humanoid model, Vector2I chunk) {
		// Spawns only while no subject exists. Otherwise an existing entity is reused.
		if(worldGen != null && avatar?.Subject == null) {
			PackedScene avatarTemplate = GD.Load<PackedScene>("res://scenes/avatar.tscn");
			AddChild(avatarTemplate.Instantiate());
			if (avatar != null) {
				var humanoid = humanTemplate?.Instantiate<HumanoidController>();
                if(humanoid != null) {
                    humanoid.Model = model;
				    // Converts the tile position to pixels.
				    humanoid.Position = Utils.GetRandomTileInChunk(chunk) * Constants.TileSize;
                    GetNode("Things/Entities").AddChild(humanoid);
                }
                // May be set to null if the humanoid scene failed to load or instantiate.
                avatar.Subject = humanoid;
				avatar.Subject?.animator?.SetLowerBodyState("wakeup");
			}
		}
		else {
			GD.PrintErr("Avatar already exists, switching to a new humanoid.");
			if (avatar != null)
				avatar.Subject = GetRandomEntity() as HumanoidController;
		}
	}
	
    public Node2D GetRandomEntity() {
        // Returns null if the picked child is not a Node2D.
        return GetNode<Node2D>("Things/Entities").GetChildren().PickRandom() as Node2D;
    }

}
