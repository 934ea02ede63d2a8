// Stand-in for the Godot engine: the node tree, the scene tree's frame, and the nodes the game uses
// (own code, written from the game's calls; not Godot's sources).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Godot
{
	public class Node : GodotObject
	{
		public enum InternalMode { Disabled, Front, Back }

		private static readonly List<Node> queuedFrees = new();
		private readonly List<Node> children = new();
		private StringName name = "";
		private Node parent;
		private SceneTree tree;
		private bool ready;
		internal bool Freed { get; private set; }

		public StringName Name { get => name; set => name = value; }

		public virtual void _Ready() { }
		public virtual void _Process(double delta) { }

		/// <summary>Engine work a node does once its script's _Ready has run.</summary>
		internal virtual void OnReady() { }

		public SceneTree GetTree() => tree;
		public bool IsInsideTree() => tree != null;
		public bool IsNodeReady() => ready;
		public Node GetParent() => parent;
		public T GetParent<T>() where T : class => (T)(object)parent;

		public Godot.Collections.Array<Node> GetChildren(bool includeInternal = false) => new(children);

		public void AddChild(Node node, bool forceReadableName = false, InternalMode @internal = InternalMode.Disabled)
		{
			// An unnamed node takes its C# type name, and a clashing name gets 2, 3 and so on
			// appended. Godot names this way only with forceReadableName and otherwise uses names
			// with @ signs.
			string baseName = string.IsNullOrEmpty(node.Name) ? node.GetType().Name : node.Name;
			node.Name = baseName;
			for (int i = 2; children.Any(c => c.Name == node.Name); i++) node.Name = baseName + i;
			// A child that still has a parent is added anyway and stays in the old parent's list.
			// Godot refuses to add it.
			node.parent = this;
			children.Add(node);
			(this as Container)?.QueueSort();
			if (tree != null)
			{
				node.Enter(tree);
				node.Ready();
			}
		}

		public void RemoveChild(Node node)
		{
			if (!children.Remove(node)) return;
			node.parent = null;
			node.Enter(null);
			(this as Container)?.QueueSort();
		}

		public void MoveChild(Node childNode, int toIndex)
		{
			// The node is inserted even if it was not a child, and a negative index throws. Godot
			// reports an error for a non-child and counts a negative index from the end.
			children.Remove(childNode);
			children.Insert(toIndex, childNode);
			(this as Container)?.QueueSort();
		}

		public void QueueFree()
		{
			if (!queuedFrees.Contains(this)) queuedFrees.Add(this);
		}

		public bool IsQueuedForDeletion() => queuedFrees.Contains(this);

		public Node GetNode(NodePath path)
		{
			var node = GetNodeOrNull(path);
			if (node == null) GD.PrintErr($"Node not found: \"{path}\" (relative to \"{GetPath()}\").");
			return node;
		}

		public T GetNode<T>(NodePath path) where T : class => (T)(object)GetNode(path);
		public T GetNodeOrNull<T>(NodePath path) where T : class => GetNodeOrNull(path) as T;

		public Node GetNodeOrNull(NodePath path)
		{
			// Only '/' is parsed, so '%' unique names and ':' subnames are matched as literal
			// child names. Godot resolves them as scene-unique nodes and property paths.
			string text = path;
			var names = text.Split('/', StringSplitOptions.RemoveEmptyEntries).AsEnumerable();
			Node node = this;
			if (text.StartsWith('/'))
			{
				if (tree == null || names.FirstOrDefault() != tree.Root.Name) return null;
				node = tree.Root;
				names = names.Skip(1);
			}
			foreach (var part in names)
			{
				node = part switch
				{
					"." => node,
					".." => node.parent,
					_ => node.children.FirstOrDefault(c => c.Name == part),
				};
				if (node == null) return null;
			}
			return node;
		}

		public NodePath GetPath() => parent == null ? "/" + Name : parent.GetPath() + "/" + Name;

		/// <summary>A new node of the same type with the same name, its children duplicated.</summary>
		public Node Duplicate(int flags = 15)
		{
			var copy = (Node)Activator.CreateInstance(GetType(), true);
			copy.Name = Name;
			foreach (var child in children) copy.AddChild(child.Duplicate(flags));
			return copy;
		}

		internal IEnumerable<Node> SelfAndDescendants()
		{
			yield return this;
			foreach (var child in children.ToArray())
				foreach (var node in child.SelfAndDescendants())
					yield return node;
		}

		private void Enter(SceneTree newTree)
		{
			tree = newTree;
			foreach (var child in children) child.Enter(newTree);
		}

		/// <summary>Children become ready before their parent, and each node only once.</summary>
		private void Ready()
		{
			foreach (var child in children.ToArray()) child.Ready();
			if (ready) return;
			ready = true;
			GD.Guard(_Ready);
			OnReady();
		}

		internal static void FreeQueued()
		{
			foreach (var node in queuedFrees.ToArray())
			{
				node.parent?.RemoveChild(node);
				foreach (var freed in node.SelfAndDescendants()) freed.Freed = true;
			}
			queuedFrees.Clear();
		}

		internal void EnterAsRoot(SceneTree newTree)
		{
			Enter(newTree);
			Ready();
		}
	}

	public class MainLoop : GodotObject
	{
		public virtual void _Initialize() { }
	}

	public class SceneTree : MainLoop
	{
		private readonly List<Tween> tweens = new();
		private bool quitRequested;

		public SceneTree()
		{
			Root = new Window { Name = "root" };
			Root.EnterAsRoot(this);
		}

		public Window Root { get; }

		public Error ChangeSceneToFile(string path)
		{
			// The new scene is added beside the root's current children at once. Godot frees the
			// current scene and swaps in the new one at the end of the frame.
			var scene = ResourceLoader.Load<PackedScene>(path);
			if (scene == null) return Error.Failed;
			Root.AddChild(scene.Instantiate());
			return Error.Ok;
		}

		public Tween CreateTween()
		{
			var tween = new Tween();
			tweens.Add(tween);
			return tween;
		}

		public void Quit(int exitCode = -1) => quitRequested = true;

		/// <summary>
		/// Stand-in only: runs one frame of delta seconds, as the engine's main loop does. Returns
		/// false once the game has asked to quit.
		/// </summary>
		public bool RunFrame(double delta)
		{
			Engine.LastDelta = delta;
			double scaledDelta = delta * Engine.TimeScale;
			Input.BeginFrame();
			EmitSignal("process_frame");
			var nodes = Root.SelfAndDescendants().ToList();
			foreach (var timer in nodes.OfType<Timer>()) timer.Advance(scaledDelta);
			foreach (var node in nodes.Where(n => n.GetTree() == this))
				GD.Guard(() => node._Process(scaledDelta));
			foreach (var tween in tweens.ToArray())
				if (!tween.Advance(scaledDelta)) tweens.Remove(tween);
			foreach (var container in Root.SelfAndDescendants().OfType<Container>().Where(c => c.SortQueued))
				container.Sort();
			Node.FreeQueued();
			return !quitRequested;
		}
	}

	public class Viewport : Node
	{
		/// <summary>The control under the pointer.</summary>
		internal Control MouseOver { get; private set; }

		/// <summary>Stand-in only: the pointer moves onto this control, as a hover does. It is over the
		/// controls that hold this one too, so those it stays over get no signal.</summary>
		public void HoverControl(Control control)
		{
			var before = Under(MouseOver);
			var after = Under(control);
			foreach (var left in before.Except(after)) left.EmitSignal("mouse_exited");
			MouseOver = control;
			foreach (var entered in after.Except(before).Reverse()) entered.EmitSignal("mouse_entered");
		}

		private static List<Control> Under(Control control)
		{
			var controls = new List<Control>();
			for (Node node = control; node is Control held; node = node.GetParent()) controls.Add(held);
			return controls;
		}
	}

	public class Window : Viewport { }

	public class CanvasLayer : Node
	{
		public bool Visible { get; set; } = true;
	}

	public class CanvasItem : Node
	{
		public bool Visible { get; set; } = true;
		public Color Modulate { get; set; } = Colors.White;
		public Color SelfModulate { get; set; } = Colors.White;
		public Material Material { get; set; }
		public bool YSortEnabled { get; set; }

		/// <summary>The pointer has no position in the stand-in, so it rests at the origin.</summary>
		public Vector2 GetGlobalMousePosition() => Vector2.Zero;

		public bool IsVisibleInTree()
		{
			for (Node node = this; node != null; node = node.GetParent())
				if (node is CanvasItem { Visible: false } || node is CanvasLayer { Visible: false }) return false;
			return true;
		}
	}

	public class Node2D : CanvasItem
	{
		public Vector2 Position { get; set; }
		public float Rotation { get; set; }
		public Vector2 Scale { get; set; } = Vector2.One;

		public float RotationDegrees
		{
			get => Rotation * 180f / MathF.PI;
			set => Rotation = value * MathF.PI / 180f;
		}

		public Transform2D Transform
		{
			get => new(new Vector2(MathF.Cos(Rotation), MathF.Sin(Rotation)) * Scale.X,
				new Vector2(-MathF.Sin(Rotation), MathF.Cos(Rotation)) * Scale.Y, Position);
			set
			{
				Position = value.Origin;
				Rotation = value.Rotation;
				Scale = value.Scale;
			}
		}

		public Transform2D GlobalTransform => GetParent() is Node2D parent ? parent.GlobalTransform * Transform : Transform;

		public Vector2 GlobalPosition
		{
			get => GlobalTransform.Origin;
			set => Position = GetParent() is Node2D parent ? parent.GlobalTransform.AffineInverse() * value : value;
		}
	}

	public class Control : CanvasItem
	{
		public Vector2 Position { get; set; }
		public Vector2 Size { get; set; }
		public Vector2 Scale { get; set; } = Vector2.One;
		public Vector2 PivotOffset { get; set; }

		public event Action MouseEntered { add => AddSignalHandler("mouse_entered", value); remove => RemoveSignalHandler("mouse_entered", value); }
		public event Action MouseExited { add => AddSignalHandler("mouse_exited", value); remove => RemoveSignalHandler("mouse_exited", value); }
	}

	public class Container : Control
	{
		public const long NotificationSortChildren = 50;

		internal bool SortQueued { get; private set; }

		public void QueueSort() => SortQueued = true;

		public void FitChildInRect(Control child, Rect2 rect)
		{
			child.Position = rect.Position;
			child.Size = rect.Size;
		}

		/// <summary>Lays the children out, then tells the script, as a queued sort does.</summary>
		internal void Sort()
		{
			SortQueued = false;
			LayOut();
			GD.Guard(() => _Notification((int)NotificationSortChildren));
		}

		internal virtual void LayOut() { }
	}

	public class FlowContainer : Container { }

	/// <summary>Places its controls side by side from the left.</summary>
	public class HFlowContainer : FlowContainer
	{
		internal override void LayOut()
		{
			float x = 0;
			foreach (var control in GetChildren().OfType<Control>())
			{
				control.Position = new Vector2(x, 0);
				x += control.Size.X;
			}
		}
	}

	public class Label : Control
	{
		public string Text { get; set; } = "";
	}

	public class BaseButton : Control
	{
		public event Action Pressed { add => AddSignalHandler("pressed", value); remove => RemoveSignalHandler("pressed", value); }

		public bool IsHovered() => GetTree()?.Root.MouseOver == this;
	}

	public class Button : BaseButton
	{
		public string Text { get; set; } = "";
	}

	public class TextureButton : BaseButton { }

	public class TextureRect : Control
	{
		public Texture2D Texture { get; set; }
	}

	public class NinePatchRect : Control { }

	public class Range : Control
	{
		/// <summary>
		/// Value is a plain property here, with no clamping to the range, no rounding to a step and
		/// no value_changed signal, all of which Godot's Range has.
		/// </summary>
		public double Value { get; set; }
		public double MaxValue { get; set; } = 100;
	}

	public class ProgressBar : Range { }

	public class TextureProgressBar : Range { }

	public class Slider : Range { }

	public class HSlider : Slider { }

	public class SpinBox : Range { }

	public class Camera2D : Node2D
	{
		public Vector2 Zoom { get; set; } = Vector2.One;
		public int LimitTop { get; set; } = -10000000;
		public int LimitBottom { get; set; } = 10000000;
		public int LimitLeft { get; set; } = -10000000;
		public int LimitRight { get; set; } = 10000000;
	}

	public class Sprite2D : Node2D
	{
		public Texture2D Texture { get; set; }
	}

	public class AnimatedSprite2D : Node2D
	{
		public string Autoplay { get; set; } = "";
		public StringName Animation { get; set; } = "default";

		private bool playing;

		public void Play(StringName name = null, float customSpeed = 1f, bool fromEnd = false)
		{
			if (name != null && name != "") Animation = name;
			playing = true;
		}

		public bool IsPlaying() => playing;

		internal override void OnReady()
		{
			if (Autoplay != "") Play(Autoplay);
		}
	}

	public class Polygon2D : Node2D { }

	public class Light2D : Node2D
	{
		public float Energy { get; set; } = 1f;
	}

	public class DirectionalLight2D : Light2D { }

	public class CollisionObject2D : Node2D
	{
		public virtual void _InputEvent(Viewport viewport, InputEvent @event, int shapeIdx) { }
	}

	public class Area2D : CollisionObject2D { }

	public class MultiMeshInstance2D : Node2D
	{
		public MultiMesh Multimesh { get; set; }
		public Texture2D Texture { get; set; }
	}

	/// <summary>Keeps its cells: atlas coordinates by cell.</summary>
	public class TileMapLayer : Node2D
	{
		private readonly Dictionary<Vector2I, Vector2I> cells = new();

		public TileSet TileSet { get; set; }

		public void SetCell(Vector2I coords, int sourceId = -1, Vector2I? atlasCoords = null, int alternativeTile = 0)
		{
			// A cell given atlas (-1, -1) or alternative -1 with a valid source is stored here,
			// while Godot erases such a cell.
			if (sourceId < 0) cells.Remove(coords);
			else cells[coords] = atlasCoords ?? new Vector2I(-1, -1);
		}

		public Vector2I GetCellAtlasCoords(Vector2I coords) => cells.TryGetValue(coords, out var atlas) ? atlas : new(-1, -1);
		public Godot.Collections.Array<Vector2I> GetUsedCells() => new(cells.Keys);
	}

	/// <summary>Remembers what plays.</summary>
	public class AnimationPlayer : Node
	{
		public string CurrentAnimation { get; set; } = "";

		public void Play(StringName name = null, double customBlend = -1, float customSpeed = 1f, bool fromEnd = false)
		{
			CurrentAnimation = name;
		}
	}

	public class AudioStreamPlayer : Node
	{
		public bool Playing { get; set; }

		public void Play(float fromPosition = 0f) => Playing = true;
		public void Stop() => Playing = false;
	}

	public class Timer : Node
	{
		public double WaitTime { get; set; } = 1;
		public bool Autostart { get; set; }
		private double timeLeft;
		private bool running;

		public event Action Timeout { add => AddSignalHandler("timeout", value); remove => RemoveSignalHandler("timeout", value); }

		public void Start(double timeSec = -1)
		{
			if (timeSec > 0) WaitTime = timeSec;
			timeLeft = WaitTime;
			running = true;
		}

		public void Stop()
		{
			running = false;
			timeLeft = 0;
		}

		public bool IsStopped() => !running;

		internal override void OnReady()
		{
			if (Autostart) Start();
		}

		internal void Advance(double delta)
		{
			if (!running) return;
			timeLeft -= delta;
			if (timeLeft > 0) return;
			timeLeft += WaitTime;
			EmitSignal("timeout");
		}
	}

	public class PropertyTweener : RefCounted { }

	/// <summary>Brings properties to their final values, one tweener after another, in a straight line.</summary>
	public class Tween : RefCounted
	{
		private readonly Queue<(GodotObject target, string property, object final, double duration)> steps = new();
		private object start;
		private double elapsed;

		public PropertyTweener TweenProperty(GodotObject @object, NodePath property, Variant finalVal, double duration)
		{
			steps.Enqueue((@object, property, finalVal.Obj, duration));
			return new PropertyTweener();
		}

		/// <summary>Returns false once every step has finished.</summary>
		internal bool Advance(double delta)
		{
			if (steps.Count == 0) return false;
			var (target, property, final, duration) = steps.Peek();
			start ??= GetValue(target, property);
			elapsed += delta;
			float weight = duration <= 0 ? 1f : (float)Math.Min(elapsed / duration, 1);
			SetValue(target, property, start is Vector2 from
				? from + ((Vector2)final - from) * weight
				: Mathf.Lerp(Convert.ToSingle(start), Convert.ToSingle(final), weight));
			if (weight < 1) return true;
			steps.Dequeue();
			start = null;
			elapsed = 0;
			return steps.Count > 0;
		}

		private static System.Reflection.PropertyInfo Property(GodotObject target, string property) =>
			target.GetType().GetProperty(string.Concat(property.Split(':')[0].Split('_').Select(w => char.ToUpper(w[0]) + w[1..])));

		private static object GetValue(GodotObject target, string property)
		{
			var value = Property(target, property).GetValue(target);
			return property.EndsWith(":x") ? ((Vector2)value).X : property.EndsWith(":y") ? ((Vector2)value).Y : value;
		}

		private static void SetValue(GodotObject target, string property, object value)
		{
			var info = Property(target, property);
			if (property.Contains(':'))
			{
				var vector = (Vector2)info.GetValue(target);
				if (property.EndsWith(":x")) vector.X = (float)value;
				else vector.Y = (float)value;
				value = vector;
			}
			info.SetValue(target, value);
		}
	}
}
