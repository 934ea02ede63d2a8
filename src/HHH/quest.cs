/*
 * A quest is finished by pressed inputs or by reaching a chunk.
 */
using Godot;

namespace HHH {

public class Quest {
  public bool Completed { get; set; }
  public string[] InputCondition { get; set; }
  /// <summary>
  /// Null means the quest has no chunk to reach.
  /// </summary>
  public Vector2I? ChunkCondition { get; set; }
  public string Dialogue { get; set; }
  public string Description { get; set; }

  public Quest() {
	Completed = false;
	// Default description.
	Description = "default quest";
  }
}
}
