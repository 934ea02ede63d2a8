/*
 * Provides two shared sample interactions, one with a short and one with a long description, whose
 * actions only print a line to the Godot output.
 */
using Godot;

namespace HHH {
  public static class InteractionBank {
    /// <summary>
    /// Static field, so every reader shares this one instance; its icon is loaded when the class is
    /// first initialized.
    /// </summary>
    public static Interaction TestInteraction = new Interaction {
      Name = "Test Interaction",
      Color = Colors.Red,
      Description = "This is a test interaction. It does nothing.",
      Icon = GD.Load<Texture2D>("res://assets/interactionIcons/eyeIcon.png"), 
      Function = () => {
        GD.Print("test interaction fired");
      }
    };

    public static Interaction LongTestInteraction = new Interaction {
      Name = "Long Test Interaction",
      Color = Colors.LightBlue,
      Description = "This is a test interaction. It does nothing. But it is long. Really really long. Lorem ipsum. Foxes. This is a test interaction. It does nothing. But it is long. Really really long. Lorem ipsum. Foxes.",
      Icon = GD.Load<Texture2D>("res://assets/interactionIcons/chatIcon.png"), 
      Function = () => {
        GD.Print("long interaction fired");
      }
    };
  }
}
