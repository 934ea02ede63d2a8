/*
 * A group of entities in a world chunk, led by one humanoid picked at random from its members.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Godot;

namespace HHH
{
  public class Tribe : IGroup
  {
    public Humanoid Leader { get; set; }

    public List<IEntity> Members { get; set; }

    public Vector2I Chunk { get; set; }
    
    public Tribe(Humanoid[] population, Vector2I startChunk)
    {
      // Members are stored as IEntity, so the leader is cast back to Humanoid when it is chosen.
      Members = population.ToList<IEntity>();
      ChooseRandomMemberForLeader();
      this.Chunk = startChunk;
    }

    public void AddMember(Humanoid humanoid)
    {
      Members.Add(humanoid);
    }

    public void ChooseRandomMemberForLeader()
    {
      // GD.Randi modulo the member count gives an index from 0 to Count - 1.
      Leader = Members[(int)(GD.Randi() % Members.Count)] as Humanoid;
    }

  }
}
