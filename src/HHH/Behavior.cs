/*
 * Holds a first-in, first-out list of behaviors, where index 0 is the one being worked on, plus
 * the plain record that describes each behavior.
 */
using System.Collections.Generic;
using Godot;

namespace HHH;

public class BehaviorQueue
{
	private List<Behavior> behaviorQueue;

	public BehaviorQueue()
	{
		behaviorQueue = new();
	}

    public Behavior GetCurrentBehavior()
    {
        if (behaviorQueue.Count > 0)
        {
            return behaviorQueue[0];
        }
        else return null;
    }

	public void QueueBehavior(Behavior behaviorToAdd)
	{
		GD.Print("queue a behavior");
		behaviorQueue.Add(behaviorToAdd);
	}
    /// <summary>
    /// Removes the front behavior so the next queued one becomes current; on an empty queue it does
    /// nothing.
    /// </summary>
    public void PopLatestBehavior()
    {
		if (behaviorQueue.Count > 0)
		{
			behaviorQueue.RemoveAt(0);
		}
    }
}
public class Behavior
{
    public string Name { get; set; } = "Behavior";
    public string Animation { get; set; } = "";
	public Vector2I TileSpot { get; set; }
    public float Duration { get; set; }
    public bool Started { get; set; } = false;
    public bool Completed { get; set; } = false;
	public Behavior[] Parts { get; set; } = new Behavior[0];
}
