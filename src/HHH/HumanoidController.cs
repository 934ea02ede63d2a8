/*
 * Drives one humanoid node each frame. Queued behaviors set a tile path through SetPathTo, path
 * movement turns the next tile into Velocity, and locomotion turns Velocity into pixels, so the
 * steps in _Process feed one another in that order. Around them it despawns outside the active
 * chunks, picks animations and faces its direction, and the behavior timer ends timed behaviors.
 */
using Godot;
using System;
using System.Collections.Generic;
using System.Linq;

namespace HHH;

public partial class HumanoidController : Node2D, ILocomotive, IInteractable<IEntity>
{
	public Humanoid Model;
	public float WalkSpeed { get; set; } = 3f;
	public bool IsRunning { get; set; } = false;

	public IEntity Data { get; set; }
	public HumanoidAnimator animator;

	float runningModifier = 2.25f;

	WorldGenerator worldGen;
	PathingCalulator pathCalculator;
	Avatar avatar;
	UI ui;
	/// <summary>
	/// Tiles still to visit, nearest first; the last entry is the destination that ProcessBehavior
	/// compares with a behavior's tile.
	/// </summary>
	Godot.Collections.Array<Vector2I> path;
	BehaviorQueue behaviorQueue;
	Godot.Timer behaviorTimer;
	public string CurrentBehavior { get; set; } = "";

	public string NameAsInteractable { get; set; } = "";
	public Vector2 Velocity { get; set; } = Vector2.Zero;

	public HumanoidController()
	{
		Model = new();
		worldGen = Program.Inject<WorldGenerator>();
		pathCalculator = Program.Inject<PathingCalulator>();
		avatar = Program.Inject<Avatar>();
		ui = Program.Inject<UI>();
		path = new();
		behaviorQueue = new();
		behaviorTimer = new();
		Data = Model;
	}

	public override void _Ready()
	{
		AnimationPlayer lowerBodyAnimationPlayer = GetNode<AnimationPlayer>("LowerBodyAnimator");
		animator = new(lowerBodyAnimationPlayer, null);
		AddChild(behaviorTimer);
		behaviorTimer.Timeout += EndLatestBehavior;
		NameAsInteractable = Model?.Aliases[0] + " " + Model?.ID;
		// The spawner assigns Model after construction, so Data, its interactions and its name
		// follow it here.
		Data = Model;
		if (Model != null)
		{
			Model.Interactions = GetInteractions().ToList();
			Model.DisplayName = NameAsInteractable;
		}
	}

	public override void _Process(double delta)
	{
		TryToDespawn();
		ProcessPathMovement();
		_ProcessLocomotion(delta);
		ProcessAnimations();
		ProcessDirection();
		ProcessBehavior();
	}

	private void TryToDespawn()
	{
		// Despawning needs worldGen and an avatar subject, and happens once this humanoid's tile
		// leaves the active chunk bounds; its model is also dropped from the active entities.
		if (worldGen != null && avatar?.Subject != null && !worldGen.GetActiveChunkBounds().HasPoint(Utils.PixelToTile(Position)))
		{
			if (Model != null) worldGen.ActiveEntities.Remove(Model);
			QueueFree();
		}
	}


	private void ProcessBehavior()
	{
		Behavior currentBehavior = behaviorQueue.GetCurrentBehavior();

		if (currentBehavior != null)
		{
			if (!currentBehavior.Completed)
			{
				// A new path is requested only when the humanoid is off the behavior's tile and
				// the current path doesn't already end there, so it isn't recomputed every frame.
				if (Utils.PixelToTile(Position) != currentBehavior.TileSpot && (path.Count <= 0 || path[path.Count - 1] != currentBehavior.TileSpot))
				{
					SetPathTo(currentBehavior.TileSpot);
					CurrentBehavior = "moving to " + currentBehavior.Name;
				}
				else
				{
					// The stopped-timer check keeps a behavior already counting down from being
					// started again on later frames; a Duration of zero or less finishes it at
					// once.
					if (Utils.PixelToTile(Position) == currentBehavior.TileSpot && behaviorTimer.IsStopped() == true)
					{
						GD.Print("im there");
						currentBehavior.Started = true;
						CurrentBehavior = currentBehavior.Name;
						if (currentBehavior.Duration > 0)
							behaviorTimer.Start(currentBehavior.Duration);
						else
							EndLatestBehavior();
					}
				}
			}
		}
	}

	/// <summary>
	/// Marks the front behavior completed, pops it and stops a running timer, so it serves both as
	/// the Timeout handler and as an immediate finish.
	/// </summary>
	private void EndLatestBehavior()
	{
		if (behaviorQueue != null && behaviorQueue.GetCurrentBehavior() != null) {
			behaviorQueue.GetCurrentBehavior().Completed = true;
			CurrentBehavior = "";
		}
		behaviorQueue?.PopLatestBehavior();
		if (behaviorTimer.IsStopped() == false)
			behaviorTimer.Stop();
		
	}

	public Interaction[] GetInteractions()
    {
        // Descriptions interpolate the node's Name, not NameAsInteractable.
        return new[] {
			new Interaction
			{
				Name = "Chat",
				Color = Colors.LightBlue,
				Icon = GD.Load<Texture2D>("res://assets/interactionIcons/chatIcon.png"),
				Description = $"Have a word with {Name}.",
				Function = () => {}
			},
			new Interaction
			{
				Name = "Move Up",
				Color = Colors.LightBlue,
				Description = "Move up a little bit by queueing a behavior.",
				Function = () => {
					// The target is taken when the option is used: six tiles up means Y minus 6,
					// e.g. from (10,10) to (10,4).
					behaviorQueue.QueueBehavior(new Behavior() {TileSpot = Utils.PixelToTile(Position) + Vector2I.Up * 6, Duration = 0});
				}
			},
			new Interaction
			{
				Name = "Move Right",
				Color = Colors.LightBlue,
				Description = "Move right a little bit by queueing a behavior.",
				Function = () => {
					behaviorQueue.QueueBehavior(new Behavior() {TileSpot = Utils.PixelToTile(Position) + Vector2I.Right * 6, Duration = 0});
				}
			},
			new Interaction
			{
				Name = "Offer Help",
				Color = Colors.Gold,
				Description = $"See if {Name} needs any help.",
				Function = () => {},
				Icon = GD.Load<Texture2D>("res://assets/interactionIcons/exclamationIcon.png")
			}
		};
	}

	public void _ProcessLocomotion(double delta)
	{
		// Velocity is normalized, so only its direction matters: walking covers WalkSpeed tiles
		// per second, 6.75 when running with the default speed.
		Position += (Velocity.Normalized() * WalkSpeed * Constants.TileSize * (float)delta) * (IsRunning ? runningModifier : 1f);
		if (worldGen != null) {
			// The world height in pixels is chunks times 32 tiles times 32 pixels, so 4 chunks
			// gives 4096, and the position stays below it, on the last tile.
			Position = Position.Clamp(new Vector2(-int.MaxValue, 0), new Vector2(int.MaxValue, worldGen.SizeInChunks.Y * 32 * Constants.TileSize - 1));

			if (worldGen.PreventCirumnavigation)
			{
				Position = Position.Clamp(new Vector2(0, -int.MaxValue), new Vector2(worldGen.SizeInChunks.X * 32 * Constants.TileSize - 1, int.MaxValue));
			} else {
				// Without the clamp, crossing either edge teleports to the opposite side, which
				// makes the world wrap horizontally. The left edge lands on the last pixel, which
				// the right-edge test lets stay.
				if (Position.X < 1)
				{
					Position = new Vector2(worldGen.SizeInChunks.X * 32 * Constants.TileSize - 1, Position.Y);
				}
				else if (Position.X > ((worldGen.SizeInChunks.X * 32 * Constants.TileSize) - 1))
				{
					Position = new Vector2(1, Position.Y);
				}
			}
		}
	}

	void ProcessPathMovement()
	{
		if (path.Count > 0)
		{
			if (Utils.PixelToTile(Position) != path[0]) // if position isn't identical to the next node in path list
			{
				// The velocity is the tile difference, e.g. from (3,3) toward (5,4) it is (2,1),
				// which locomotion normalizes.
				Velocity = path[0] - Utils.PixelToTile(Position);
			}
			else // else, you've reached the endpoint
			{
				if (path.Count == 1 && Velocity != Vector2.Zero)
				{
					// arrived at destination
					Velocity = Vector2.Zero;
				}

				path.RemoveAt(0); // just remove current spot
			}
		}
	}

	/// <summary>
	/// Replaces any current path with one from the current tile; if a path was in progress, the new
	/// path's first entry is dropped, and if none is found the list stays empty and the humanoid
	/// stops.
	/// </summary>
	public void SetPathTo(Vector2I tile)
	{
		bool popped = false;
		if (path.Count > 0)
		{
			path.Clear();
			popped = true;
		}
		
		var tempPath = pathCalculator?.GetPathBetweenTiles(Utils.PixelToTile(Position), tile);
		if (tempPath != null)
			path = tempPath;
		// With no path to the tile, the humanoid stops rather than keep its last step.
		if (path.Count == 0)
			Velocity = Vector2.Zero;

		if (popped == true && path.Count > 0)
			path.RemoveAt(0);
	}
	void ProcessDirection()
	{
		// Look the way you're walking horizontally
		if (new Vector2(Velocity.X, 0).Length() > 0f)
		{
			var transform = Transform;

			// Compares the facing sign with the horizontal direction of Velocity and sets the X
			// basis to (-1,0) or (1,0), leaving the Y basis and origin unchanged.
			if (Mathf.Sign(Scale.X) != new Vector2(Velocity.X, 0).Normalized().X)
			{
				transform.X = new Vector2(-1, 0);
			}
			else
			{
				transform.X = new Vector2(1, 0);
			}
			Transform = transform;
		}
	}

	void ProcessAnimations()
	{
		if (Velocity.Length() > 0)
		{
			if (IsRunning == true)
			{
				animator?.SetLowerBodyState("run", 0.5f, 2.1f);
			}
			else
			{
				// Walk playback speed follows WalkSpeed, e.g. the default 3 plays at 1.5 times.
				animator?.SetLowerBodyState("walk", 0.25f, WalkSpeed * 0.5f);
				
			}
		}
		else
		{
			// Standing is set only when coming out of walk or run, so other lower-body states
			// aren't replaced while idle.
			if (animator?.LowerBodyState == "walk" || animator?.LowerBodyState == "run")
				animator.SetLowerBodyState("stand", 1f, 1f);
		}
	}


}
