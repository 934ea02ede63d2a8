/*
 * Base contract giving each thing a settable display name and a readable list of interactions.
 */
using Godot;
using System.Collections.Generic;

namespace HHH
{
    public interface IThing
    {
        public string DisplayName { get; set; }
        public List<Interaction> Interactions { get; }
    }
}
