/*
 * Tracks one need as a value starting at 100. Each minute it drops by the decay rate, and Satiate
 * raises it up to a cap of 100. An event fires each time the value crosses one of its thresholds.
 */
using Godot;

namespace HHH;

/**
 * Handles an avatar's needs
 */
public partial class Need : Thought
{
    public VoidEventHandler OnPassThreshold;
    public VoidEventHandler OnReduceThreshold;
    public float CurrentValue {get; set;}
    public float DecayRatePerMinute {get; set;}
    public required float[] Thresholds {get; set;}
    private float lastValue = 0;
    public Need()
    {
        CurrentValue = 100;
        lastValue = CurrentValue;
        Color = Colors.White;
    }
    /**
    * Processes the need's decay per minute according to World Time
    */
    public void ProcessDecayPerMinute()
    {
        // Decay stops once the value reaches zero, but the last step can land below it, for
        // example 0.1 - 0.25 = -0.15.
        if(CurrentValue<=0) 
            return;
        CurrentValue-=DecayRatePerMinute;
        foreach(float threshold in Thresholds)
        {
            if(CurrentValue <= threshold && lastValue > threshold)
            {
                OnPassThreshold?.Invoke();
            }
        }
        lastValue = CurrentValue;
    }
    
    public void Satiate(float amount)
    {
        CurrentValue+=amount;
        if(CurrentValue > 100)
            CurrentValue = 100;
        foreach(float threshold in Thresholds)
        {
            // Each threshold crossed upward fires once, so Hunger going from 30 to 70 passes 40
            // and 60 and fires twice.
            if(CurrentValue > threshold && lastValue <= threshold)
            {
                OnReduceThreshold?.Invoke();
            }
        }
        lastValue = CurrentValue;
    }
}
