/*
 * Keeps a fixed list of five tutorial quests and a separate queue of active ones. Quests reach the
 * queue only through AddQuest. GetQuest peeks at the head, or returns null when the queue is
 * empty. ResetQuests clears every Completed flag and empties the queue.
 */
using Godot;
using Godot.Collections;
using System.Collections.Generic;

namespace HHH {
public class TutorialManager {
  WorldGenerator worldGen;
  public Quest[] QuestList;
  Queue<Quest> questQueue { get; set; }

  public TutorialManager(WorldGenerator _worldGen) {
	worldGen = _worldGen;

	questQueue = new Queue<Quest>();

	QuestList = new Quest[] {
	  new Quest() {
		Description = "- Rise and grind, king. Use WASD to move.",
		InputCondition = new string[] { "up", "down", "left", "right" }
	  },
	  new Quest() {
		Description = "- Hold Left Shift while moving to run.",
		InputCondition = new string[] { "leftShift" }
	  },
	  new Quest() {
		Description = "- Use the scroll wheel to zoom in and out.",
		InputCondition = new string[] { "scrollUp", "scrollDown" }
	  },
	  new Quest() {
		Description = "- Get to camp, your people need you.",
		ChunkCondition = new Vector2I(8, 5)
	  },
	  new Quest() {
		Description = "- Right click on a tribesmember to interact with them.",
		InputCondition = new string[] { "rightClick" }
	  }
	};
  }

  public void ResetQuests() {
	foreach (var quest in QuestList) {
	  quest.Completed = false;
	}

	questQueue.Clear();
  }

  public void AddQuest(Quest newQuest) {
	questQueue.Enqueue(newQuest);
  }

  /// <summary>
  /// Drops the current head, if there is one, and then returns the new head, or null.
  /// </summary>
  public Quest GetNextQuest() {
	if (questQueue.Count > 0) {
	  questQueue.Dequeue();
	}

	return GetQuest();
  }

  public Quest GetQuest() {
	if (questQueue.Count > 0) {
	  return questQueue.Peek();
	}

	return null;
  }
}
}
