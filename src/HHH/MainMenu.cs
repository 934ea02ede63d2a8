/*
 * Main menu control that shows or hides itself, closes the top menu to start the debug world, or
 * quits the game.
 */
using Godot;

namespace HHH;

public partial class MainMenu : Control, IMenu
{
	public MainMenu()
	{
		this.ui = Program.Inject<UI>();

	}
	UI ui;

	public void OnPress_DebugWorldButton()
	{
		// Pops the top menu and reopens any menu beneath it; skipped if injection returned null.
		ui?.CloseMenu();
		WorldGeneratorController generator = GetNode<WorldGeneratorController>("/root/Root/World");
		generator.InitializeWorld();
	}
	public void OnPress_QuitGameButton()
	{
		GetTree().Quit();
	}

	public void Open(UIPayload data)
	{
		Visible = true;
	}
	public void Close()
	{
		Visible = false;
	}
}
