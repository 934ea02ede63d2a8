/*
 * A popup lists the actions available for the thing the player is interacting with and shows
 * details for whichever action is hovered. Open reads the UI service's current payload, rebuilds
 * one button per interaction whose condition holds, and slows game time. While the popup is
 * visible, each frame refreshes the hover text and the subject's info, and the E action closes it.
 * Close hides the popup, restores the time scale to 1, and clears the subject.
 */
using Godot;
using System.Linq;
using HHH;

public partial class InteractionMenu : Control, IMenu
{
	private UI ui;
	private InteractionUIPayload payload;
	TextureButton interactionButtonTemplate;
	HFlowContainer interactionButtonContainer;
	Label interactionInfoLabel;
	string defaultInteractionInfoText = "Hover over an interaction for more info.";
	IThing subject;

	public InteractionMenu()
	{
		// An empty payload is set here so that the field is never null before the first Open.
		payload = new InteractionUIPayload();
	}

	public override void _Ready()
	{
		ui = Program.Inject<UI>();
		// The template is instantiated once and is never added to the tree. Each button is a
		// Duplicate of it.
		interactionButtonTemplate = GD.Load<PackedScene>("res://scenes/interaction_button.tscn").Instantiate<TextureButton>();
		interactionButtonContainer = GetNode<HFlowContainer>("InteractionButtonsContainerBackground/InteractionButtonsContainer");
		interactionInfoLabel = GetNode<Label>("InteractionInfoBackground/InteractionInfo");
	}

	public override void _Process(double delta)
	{
		if (Visible)
		{
			LiveInteractionMenuUpdate();
			if (Input.IsActionJustPressed("E")) Close();
		}
	}

	private void LoadInteractionMenu(InteractionUIPayload _payload)
	{
		payload = _payload;
		// A payload without an Interactee keeps the subject from earlier. Close sets the subject
		// to null, though, and with no subject the live update does nothing.
		if (payload.Interactee != null) subject = payload.Interactee;
		if (interactionInfoLabel != null) interactionInfoLabel.Text = defaultInteractionInfoText;
		PopulateInteractionButtons();
	}

	private void LiveInteractionMenuUpdate()
	{
		if (interactionButtonContainer != null && interactionInfoLabel != null && subject != null)
		{
			bool foundInteraction = false;
			// The cast assumes every child of the container is a button added by
			// PopulateInteractionButtons.
			foreach (TextureButton button in interactionButtonContainer.GetChildren().Cast<TextureButton>())
			{
				if (button.IsHovered())
				{
					foundInteraction = true;
					Interaction? interaction = button.GetMeta("Interaction").Obj as Interaction;
					if (interaction is not null)
					{
						interactionInfoLabel.Text = interaction.Name;
						interactionInfoLabel.Text += "\n\n" + interaction.Description;
					}
				}
			}

			// The info text is rebuilt every frame. For a HumanoidController it also shows the
			// current behaviour, so changes appear while the menu is open.
			Label infoLabel = GetNode<Label>("InfoBackground/Info");
			infoLabel.Text = subject.DisplayName + "\n";
			if (subject is HumanoidController controller)
			{
				infoLabel.Text += $"{controller.CurrentBehavior}";
			}

			// When no button is hovered, the label returns to the default hint.
			if (!foundInteraction)
			{
				interactionInfoLabel.Text = defaultInteractionInfoText;
			}
		}
	}

	private void PopulateInteractionButtons()
	{
		// Remove the old buttons
		if (interactionButtonContainer is not null && payload.Interactions is not null)
		{

			foreach (Node child in interactionButtonContainer.GetChildren())
			{
				// QueueFree deletes the old buttons at the end of the frame, so they stay children
				// until then.
				child.QueueFree();
			}

			foreach (Interaction interaction in payload.Interactions)
			{
				// Interactions whose Condition is false get no button.
				if (!interaction.Condition)
				{
					continue;
				}

				TextureButton button = interactionButtonTemplate?.Duplicate() as TextureButton;
				if (button is not null)
				{
					button.SelfModulate = interaction.Color;
					button.GetNode<TextureRect>("InteractionIcon").Texture = interaction.Icon;
					// An interaction without a Function still gets a button, which prints a
					// warning when pressed.
					button.Connect("pressed", Callable.From(interaction.Function ?? NointeractionError));
					button.SetMeta("Interaction", interaction);
					interactionButtonContainer.AddChild(button);
				}
			}
		}
	}

	void NointeractionError()
	{
		GD.PrintErr("Warning: No function for this interaction.");
	}

	public void Open(UIPayload data)
	{
		Visible = true;

		// The argument passed to Open is not read. The buttons come from ui.Payload, and a payload
		// of any other type logs an error and leaves the buttons as they were.
		if (ui?.Payload is not null)
		{
			if (ui.Payload is InteractionUIPayload interactionPayload)
			{
				LoadInteractionMenu(interactionPayload);
			}
			else
			{
				GD.PrintErr("Error: Interaction UI payload is null.");
			}
		}

		// The slowed time scale stays in effect until Close sets it back to 1.
		Engine.TimeScale = Constants.SlowTimeScale;
	}

	public void Close()
	{
		Visible = false;
		Engine.TimeScale = 1;
		subject = null;
	}
}
