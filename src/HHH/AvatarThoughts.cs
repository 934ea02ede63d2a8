/*
 * Keeps the set of active thoughts with a per-thought Tiles count, raising an event after each
 * change.
 */
using System.Collections.Generic;

namespace HHH;

public class AvatarThoughts
{
    public HashSet<Thought> Thoughts {get;set;}
    public delegate void ThoughtEventHandler(Thought thought);
    public ThoughtEventHandler OnThoughtIncremented;
    public ThoughtEventHandler OnThoughtDecremented;
    public AvatarThoughts()
    {
        Thoughts = new HashSet<Thought>();
    }

    public void IncrementThought(Thought thought) 
    {
        // A thought already in the set gains a tile, while a new one is only added and its Tiles
        // is left as it is.
        if(Thoughts.Contains(thought))
        {
            thought.Tiles++;
            OnThoughtIncremented?.Invoke(thought);
        }
        else
        {
            Thoughts.Add(thought);
            OnThoughtIncremented?.Invoke(thought);
        }
    }
    
    /// <summary>
    /// Entries are never removed here, even when Tiles reaches zero.
    /// </summary>
    public void DecrementThought(Thought thought) 
    {
        if(Thoughts.Contains(thought))
        {
            thought.Tiles--;
            OnThoughtDecremented?.Invoke(thought);
        }
    }
}
