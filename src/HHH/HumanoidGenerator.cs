/*
 * Builds humanoids whose single alias is drawn from a fixed name list, either one at a time or as
 * a list of a requested size; a count of zero or less returns an empty list.
 */
using System.Collections.Generic;
using Godot;

namespace HHH;

public class HumanoidGenerator
{
    public Humanoid GenerateRandomHumanoid()
    {
        var humanoid = new Humanoid();
        humanoid.Aliases = new string[] {GetRandomHumanoidName()};

        return humanoid;
    }

    private string GetRandomHumanoidName()
    {
        string[] names = {
            "Akamu",
            "Bodhi",
            "Kai",
            "Lani",
            "Makoa",
            "Nalu",
            "Keanu",
            "Hoku",
            "Liko",
            "Koa", 
        };
        // The modulo keeps the random index within the list, 0 to 9.
        return names[GD.Randi() % names.Length];
    }

    public List<Humanoid> GenerateHumanoidPopulation(int numOfHumanoids)
    {
        List<Humanoid> humanoidsToGen = new();

        
        for (int i = 0; i < numOfHumanoids; i++)
        {
            humanoidsToGen.Add(GenerateRandomHumanoid());
        }

        return humanoidsToGen;
    }
}
