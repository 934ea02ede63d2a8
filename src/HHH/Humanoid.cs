/*
 * Creates a humanoid with a random ID and derives its sex from a generator seeded with that ID, so
 * the same ID always yields the same sex.
 */
using System.Collections.Generic;
using Godot;
namespace HHH;

public class Humanoid : IEntity, IThing
{
    public uint ID => id;

    uint id;

    RandomNumberGenerator idRng;

    public string[] Aliases { get; set; }
    public string Sex { get; set; }
    public string DisplayName { get; set; } = "Humanoid";
    public List<Interaction> Interactions { get; set; } = new();

    public Humanoid()
    {
        id = GD.Randi();
        idRng = new()
        {
            Seed = id
        };
        Sex = idRng.Randi() % 2 == 0 ? "male" : "female";
        Aliases = new string[] { "Humanoid" };
    }
}
