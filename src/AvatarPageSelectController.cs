using Godot;
using System.Linq;
using System.Collections.Generic;

public partial class AvatarPageSelectController : HFlowContainer
{
	public override void _Ready()
	{
		// Sized by all children, not only labels. While it stays empty, sorting skips the slide.
		lastPositions = new Vector2[GetChildren().Count];
	}

	Vector2[] lastPositions = new Vector2[0];

	public override void _Notification(int what)
	{
		if (what == NotificationSortChildren)
		{
			List<Label> childrenLabels = GetChildren().OfType<Label>().ToList();
			if (childrenLabels != null && lastPositions.Length != 0)
			{
				Vector2[] pos = new Vector2[childrenLabels.Count];
				for(int i = 0; i < childrenLabels.Count; i++)
				{
					var child = childrenLabels[i];
					var lastPosition = child.Position;
					pos[i] = lastPosition;
					// Positions from the previous sort are replayed and then tweened back to the
					// new position. The first label, and a label added since the last sort,
					// take their new position at once.
					var newPosition = i > 0 && i < lastPositions.Length ? lastPositions[i] : lastPosition;
					child.Position = newPosition;
					if(lastPosition != newPosition){
						var tween = GetTree().CreateTween();
						tween.TweenProperty(child, "position", lastPosition, 0.005f);
					}
				}
				lastPositions = pos;
			}
		}
    } 
}
