/*
 * Handles mouse input on the parent's collision area. Right-clicking the avatar's own subject
 * opens the AvatarMenu. Right-clicking any other interactable sets a payload with its interactions
 * and opens the InteractionMenu if it is not already open. A double-click runs the parent's first
 * interaction.
 */
using Godot;
using System.Linq;

namespace HHH
{
	public partial class InteractionSpaceController : Area2D
	{
		private UI ui;
		private Avatar avatar;

		public override void _Ready()
		{
			ui = Program.Inject<UI>();
			avatar = Program.Inject<Avatar>();
		}

		public override void _InputEvent(Viewport viewport, InputEvent @event, int shapeIdx)
		{
			if (@event.IsActionReleased("rightClick"))
			{
				// GetParent casts to the generic interface. This only works if the parent
				// implements IInteractable<IThing>.
				if (GetParent<IInteractable<IThing>>() is IInteractable<IThing> parent)
				{
					if (parent == avatar?.Subject)
					{
						ui?.OpenMenu<AvatarMenu>();
						return;
					}
					else if (ui != null)
					{
						// The payload is replaced even when the interaction menu is already open.
						// ToArray takes a snapshot of the current interactions.
						ui.Payload = new InteractionUIPayload { Interactee = parent.Data, Interactions = parent.Data.Interactions.ToArray() };

						// Avoids reopening the menu when it is already the current one.
						if (ui?.GetMenu()?.GetType() != typeof(InteractionMenu))
						{
							ui?.OpenMenu<InteractionMenu>();
						}
					}
				}
				else
				{
					GD.PrintErr("Error: Parent is not interactable.");
				}
			}

			if (@event is InputEventMouseButton mouseEvent)
			{
				if (mouseEvent.DoubleClick)
				{
					if (GetParent<IInteractable<IThing>>() is IInteractable<IThing> interactable)
					{
						// A double-click runs the first listed interaction, if there is one and its
						// condition holds.
						if (interactable.Data.Interactions.FirstOrDefault() is Interaction firstInteraction && firstInteraction.Condition)
						{
							if (firstInteraction.Function != null) firstInteraction.Function();
						}

					}
				}
			}
		}
	}
}
