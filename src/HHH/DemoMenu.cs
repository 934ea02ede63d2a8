/*
 * Menu that shows itself and plays its MenuMusic child on open, hides and stops the music on
 * close, and starts world generation at the World node from its start button.
 */
using Godot;

namespace HHH {
  public partial class DemoMenu : Control, IMenu {
    UI ui;

    public DemoMenu() {
      ui = Program.Inject<UI>();
    }

    public void OnPress_StartDemo() {
      // The null-conditional call skips closing when no UI was injected.
      ui?.CloseMenu();

      this.GetNode<WorldGeneratorController>("/root/Root/World").InitializeWorld();
    }

    public void Open(UIPayload data) {
      this.Visible = true;
      this.GetNode<AudioStreamPlayer>("MenuMusic").Play();
    }

    public void Close() {
      this.Visible = false;
      this.GetNode<AudioStreamPlayer>("MenuMusic").Stop();
    }
  }
}
