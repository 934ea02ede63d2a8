using Godot;

namespace HHH;

public partial class HUDMenu : Control, IMenu
{
	UI ui;

	private bool thoughtsOpen = false;

	public HUDMenu()
	{

	}

	public override void _Ready()
	{
	}

	public override void _Process(double delta)
	{
		//thoughts
		if (Input.IsActionJustPressed("H"))
		{
			OnPress_ThoughtTab();
		}
	}

	public void OnPress_ThoughtTab()
	{
		//retrieve necessary values
		NinePatchRect thoughtsTab = GetNode<NinePatchRect>("Thoughts");
		// The slide distance is the tab's scaled width minus 45. For example, a width of 200 at
		// scale 1.5 slides it 255.
		float slideDistance = thoughtsTab.Size.X * thoughtsTab.Scale.X - 45;
		Vector2 initialPos = thoughtsTab.Position;

		//swap direction of the peek if it's already peeking
		if (thoughtsOpen)
		{
			// Closing moves the tab back by the same distance it slid out.
			slideDistance = -slideDistance;
			thoughtsOpen = false;
		}
		else
		{
			thoughtsOpen = true;
		}

		//tween the tab to its target position
		var tween = GetTree().CreateTween();
		// The move is relative to where the tab is now and takes 0.1 seconds.
		tween.TweenProperty(GetNode("Thoughts"), "position", initialPos + Vector2.Right * slideDistance, 0.1f);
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
