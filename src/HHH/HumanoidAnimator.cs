/*
 * Wraps the lower- and upper-body animation players and records the last state name asked of the
 * lower one, so callers can check what is playing without querying the player.
 */
using Godot;

namespace HHH;

public class HumanoidAnimator
{
    AnimationPlayer upperBodyAnimationPlayer;
    AnimationPlayer lowerBodyAnimationPlayer;

    public string LowerBodyState { get; private set; }
    public string UpperBodyState { get; private set; }

    public HumanoidAnimator(AnimationPlayer _lowerBody, AnimationPlayer _upperBody)
    {
        lowerBodyAnimationPlayer = _lowerBody;
        upperBodyAnimationPlayer = _upperBody;
        LowerBodyState = "";
        UpperBodyState = "";
    }

    public void SetLowerBodyState(string stateName, float blendTime = -1f, float speed = 1f)
    {
        lowerBodyAnimationPlayer.Play(stateName, blendTime, speed);
        LowerBodyState = stateName;
    }
}
