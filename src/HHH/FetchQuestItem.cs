/*
 * Quest item that serves as its own interaction data and offers a single Pickup action; picking it
 * up closes the menu, completes the current tutorial quest, adds a return-to-camp quest and
 * advances to the next quest, then removes the item from the scene.
 */
using Godot;
using System.Collections.Generic;

namespace HHH {
  public partial class FetchQuestItem : Sprite2D, IInteractable<IThing>, IThing
  {
    private UI ui;
    private TutorialManager tutorial;

    public IThing Data => this;
    public string DisplayName { get; set; } = "Quest Item";
    /// <summary>
    /// Builds a new list on every read, so each access creates new Interaction objects.
    /// </summary>
    public List<Interaction> Interactions => [.. GetInteractions()];

    public override void _Ready()
    {
      ui = Program.Inject<UI>();
      tutorial = Program.Inject<TutorialManager>();
    }


    public Interaction[] GetInteractions()
    {
      return new Interaction[]{
        new Interaction{
          Name = "Pickup",
          Color = Colors.LightBlue,
          Icon = GD.Load<Texture2D>("res://assets/interactionIcons/pickupIcon.png"), 
          Description = "Better get this back to camp.",
          Function = () => {
            ui.CloseMenu();
            tutorial.GetQuest().Completed = true;
            tutorial.AddQuest(new Quest() {
              Description = "- Head back to camp",
              ChunkCondition = new Vector2I(8, 5)
            });
            tutorial.GetNextQuest();

            // QueueFree defers removal to the end of the frame, so the node is still valid for the
            // rest of this callback.
            QueueFree();
          }
        },
      };
    }
  }
}
