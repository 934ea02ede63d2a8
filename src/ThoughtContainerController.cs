using Godot;
using HHH;
using System.Linq;
using System.Collections.Generic;

public partial class ThoughtContainerController : Container
{

	public Vector2I ThoughtSize { get; set; } = new Vector2I(16, 16);
	AvatarThoughts? avatarThoughts;

	Thought testThought = new Thought{ Tiles = 1, Color = Colors.White, Name = "test thought", Desription = "auto created thought."};

	public ThoughtContainerController() {
		avatarThoughts = Program.Inject<AvatarThoughts>();
		if(avatarThoughts != null){
			avatarThoughts.OnThoughtIncremented += CreateUIBox;
			avatarThoughts.OnThoughtDecremented += RemoveUIBox;
		}
	}

	public override void _Process(double delta) {
		if(Input.IsActionJustPressed("P")){
			avatarThoughts?.IncrementThought(testThought);
		}

		if(Input.IsActionJustPressed("O")){
			avatarThoughts?.DecrementThought(testThought);
		}
	}

	// Called when a thought gets removed.
	// Find the UI box to match.
	private void RemoveUIBox(Thought thought) {
		List<Control> controls = GetChildren().OfType<Control>().ToList();
		// Each child is expected to carry "thought" metadata. Matching is by Name, so only the
		// first box with that name is removed.
		Control? found = controls.FirstOrDefault(c => c.GetMeta("thought").As<Thought>().Name == thought.Name);
		if(found != null) {
			// Detached immediately, so the next sort no longer lays it out. QueueFree alone would
			// only free it at the end of the frame.
			RemoveChild(found);
			found.QueueFree();
		}
	}

	// Called when a thought is added.
	// 1. Spawn a UI box.
	private void CreateUIBox(Thought thought) {
		PackedScene toAdd = GD.Load<PackedScene>("res://scenes/thought_box.tscn");
		Control box = toAdd.Instantiate<Control>();
		box.SelfModulate = thought.Color;
		// Expects a sibling Label named Description. The lambdas capture this thought, so hover
		// text stays tied to the box.
		box.MouseEntered += () => ((Label)GetNode("../Description")).Text = thought.Desription;
		box.MouseExited += () => ((Label)GetNode("../Description")).Text = "";
		box.SetMeta("thought", thought);
		// 2. Add it to the container.
		AddChild(box);
        // Queues a sort so the new box is placed in the next free slot.
        QueueSort();
	}

	// Overwrite the default method to position the child Controls as desired. The node cannot be moved manually (see #10745).
	// The callback receives the NotificationSortChildren flag and should be defined as void _Notification(int what) { ... }.
	public override void _Notification(int what) {
		if(what == NotificationSortChildren){
			List<Control> childrenControls = GetChildren().OfType<Control>().ToList();
			for(int i = 0; i < childrenControls.Count; i++) {
				// The slot index follows child order, so removing a box shifts later boxes up a
				// slot.
				FitChildInRect(childrenControls[i], GetSlotRect(i));
			}
		}
	}

	// Lays out thoughts in columns of 3, with a 1 pixel gap between slots.
	private Rect2I GetSlotRect(int slotIndex) {
		int columns = 3;
		Vector2I position = new Vector2I();
		// Slots fill top to bottom, then move right. With 16x16 thoughts, slot 4 sits at column 1,
		// row 1, which is (17, 17).
		position.X = (ThoughtSize.X * (slotIndex / columns)) + (slotIndex / columns);
		position.Y = (slotIndex % columns) * ThoughtSize.Y + (slotIndex % columns);
		Rect2I rect = new Rect2I(position, ThoughtSize);
		return rect;
	}
}
