/*
 * Holds the player avatar's state: the controlled humanoid, its tribe, its needs and its
 * inventory. Assigning Subject or Tribe raises the matching load event every time, even for the
 * same value. The constructor ties need decay to the world clock's minute tick and routes each
 * need's threshold events into AvatarThoughts, where the need itself is the thought.
 */
using System.Linq;
using Godot;

namespace HHH;

/**
 * Contains information about the player avatar
 */
public class Avatar
{
    private HumanoidController _subject;
    public VoidEventHandler OnAvatarLoad;

    /**
     * Subject that avatar controls
     */
    public HumanoidController Subject
    {
        get => _subject;
        set 
        {
            _subject = value;
            OnAvatarLoad?.Invoke();
        }
    }

    private Tribe _tribe;
    public VoidEventHandler OnTribeLoad;
    public Tribe Tribe
    {
        get => _tribe;
        set
        {
            _tribe = value;
            OnTribeLoad?.Invoke();
        }
    }
    /// <summary>
    /// This array is filled before the constructor body runs, so the constructor wires these
    /// entries, but an array assigned later gets no handlers. Hunger at 0.25 per minute drops from
    /// 100 to 80 in 80 minutes.
    /// </summary>
    public Need[] Needs 
        {get;set;} = 
    new Need[]
    {
        new Need() {
            Name="Hunger", 
            DecayRatePerMinute = 0.25f, 
            Thresholds = new float[] {80, 60, 40, 20, 5},
            Desription = "The need to eat.",
            Color = Colors.LightGreen
        },
        new Need() {
            Name="Sleepiness", 
            DecayRatePerMinute = 0.125f, 
            Thresholds = new float[] {40, 20, 5},
            Desription = "The need to sleep.",
            Color = Colors.Lavender
        }
    };

    public Inventory Inventory 
        {get;set;} = new()
        {
            MaxEncumbrance = 20
        };

    private AvatarThoughts thoughts;

    public Avatar(WorldTime time, AvatarThoughts _thoughts)
    {
        thoughts = _thoughts;
        time.OnMinutePassed += ProcessNeedDecay;
        foreach(Need need in Needs)
        {
            need.OnPassThreshold += () => thoughts.IncrementThought(need);
            need.OnReduceThreshold += () => thoughts.DecrementThought(need);
        }
    }

    private void ProcessNeedDecay()
    {
        if(thoughts != null)
        {
            foreach(Need n in Needs)
            {
                n.ProcessDecayPerMinute();
            }
        }
    }

    public void SatiateNeed(string needName, float amount)
    {
        // An unknown name matches nothing, and the call is then ignored.
        Need need = Needs.FirstOrDefault(n => n.Name==needName);
        need?.Satiate(amount);
    }
}
