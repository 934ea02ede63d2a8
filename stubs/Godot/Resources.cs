// Stand-in for the Godot engine: resources, their loading, images, noise and grid path finding
// (own code, written from the game's calls; not Godot's sources).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Godot.Bridge;

namespace Godot
{
	public class Resource : RefCounted
	{
		public string ResourcePath { get; set; } = "";

		/// <summary>A new instance of the same type, made through its constructor, with its exported properties copied.</summary>
		public Resource Duplicate(bool subresources = false)
		{
			// The subresources flag is ignored and nested resources stay shared with the copy,
			// whereas Godot duplicates nested subresources when the flag is true.
			var copy = (Resource)Activator.CreateInstance(GetType(), true);
			foreach (var property in GetType().GetProperties().Where(p => p.IsDefined(typeof(ExportAttribute)) && p.CanWrite))
				property.SetValue(copy, property.GetValue(this));
			CopyInto(copy);
			return copy;
		}

		internal virtual void CopyInto(Resource copy) { }
	}

	public class Texture : Resource { }

	public class Texture2D : Texture
	{
		internal int Width;
		internal int Height;

		public int GetWidth() => Width;
		public int GetHeight() => Height;
	}

	public class ImageTexture : Texture2D
	{
		private Image image;

		public void SetImage(Image image)
		{
			this.image = image;
			Width = image.GetWidth();
			Height = image.GetHeight();
		}

		public Image GetImage() => image;
	}

	/// <summary>Pixels of three 8-bit channels (Rgb8).</summary>
	public class Image : Resource
	{
		public enum Format { L8, La8, R8, Rg8, Rgb8, Rgba8 }

		private byte[] data = [];
		private int width, height;

		/// <summary>
		/// Format and useMipmaps are ignored and the data is always read as three bytes a pixel,
		/// unlike Godot, which lays the bytes out by the given format.
		/// </summary>
		public void SetData(int width, int height, bool useMipmaps, Format format, byte[] data)
		{
			this.width = width;
			this.height = height;
			this.data = (byte[])data.Clone();
		}

		public int GetWidth() => width;
		public int GetHeight() => height;

		public Color GetPixel(int x, int y)
		{
			int at = (y * width + x) * 3;
			return new Color(data[at] / 255f, data[at + 1] / 255f, data[at + 2] / 255f);
		}

		public Color GetPixelv(Vector2I point) => GetPixel(point.X, point.Y);

		public void SetPixel(int x, int y, Color color)
		{
			int at = (y * width + x) * 3;
			float[] channels = [color.R, color.G, color.B];
			for (int i = 0; i < 3; i++) data[at + i] = (byte)Math.Round(Mathf.Clamp(channels[i], 0, 1) * 255.0);
		}

		public void SetPixelv(Vector2I point, Color color) => SetPixel(point.X, point.Y, color);

		internal override void CopyInto(Resource copy)
		{
			var image = (Image)copy;
			(image.width, image.height, image.data) = (width, height, (byte[])data.Clone());
		}
	}

	public class TileSet : Resource { }

	public class Shader : Resource { }

	public class Material : Resource { }

	public class ShaderMaterial : Material
	{
		private readonly Dictionary<string, Variant> parameters = new();

		public Shader Shader { get; set; }

		public void SetShaderParameter(StringName param, Variant value) => parameters[param] = value;
		public Variant GetShaderParameter(StringName param) => parameters.GetValueOrDefault(param);
	}

	public class Mesh : Resource { }

	public class QuadMesh : Mesh
	{
		public Vector2 Size { get; set; } = Vector2.One;
	}

	/// <summary>Keeps its instance transforms.</summary>
	public class MultiMesh : Resource
	{
		private Transform2D[] transforms = [];

		public Mesh Mesh { get; set; }

		public int InstanceCount
		{
			get => transforms.Length;
			set => transforms = new Transform2D[value];
		}

		public void SetInstanceTransform2D(int instance, Transform2D transform) => transforms[instance] = transform;
	}

	public class PackedScene : Resource
	{
		public enum GenEditState { Disabled, Instance, Main, MainInherited }

		internal static readonly Dictionary<string, Func<Node>> Builders = new();

		/// <summary>Stand-in only: the host registers the builder of the node tree a scene file holds.</summary>
		public static void Register(string path, Func<Node> builder) => Builders[path] = builder;

		public Node Instantiate(GenEditState editState = GenEditState.Disabled) => Builders[ResourcePath]();
		public T Instantiate<T>(GenEditState editState = GenEditState.Disabled) where T : class => (T)(object)Instantiate(editState);
	}

	/// <summary>A seeded, smooth gradient noise of five octaves, in -1..1.</summary>
	public class FastNoiseLite : Resource
	{
		public int Seed { get; set; }

		/// <summary>
		/// Values differ from Godot's FastNoiseLite, whose default type is simplex noise; only the
		/// five octaves, base frequency 0.01, halving amplitude and doubling frequency match its
		/// default fractal settings.
		/// </summary>
		public float GetNoise2D(float x, float y)
		{
			float sum = 0, amplitude = 1, total = 0, frequency = 0.01f;
			for (int octave = 0; octave < 5; octave++)
			{
				sum += amplitude * Smooth(x * frequency, y * frequency, Mix((uint)Seed) + (uint)octave * 0x9E3779B9u);
				total += amplitude;
				amplitude *= 0.5f;
				frequency *= 2;
			}
			return sum / total;
		}

		/// <summary>Gradient noise: each lattice point has a seeded gradient, blended smoothly between points.</summary>
		private static float Smooth(float x, float y, uint seed)
		{
			int x0 = (int)MathF.Floor(x), y0 = (int)MathF.Floor(y);
			float fx = x - x0, fy = y - y0;
			float u = fx * fx * (3 - 2 * fx), v = fy * fy * (3 - 2 * fy);
			float top = Mathf.Lerp(Gradient(x0, y0, seed, fx, fy), Gradient(x0 + 1, y0, seed, fx - 1, fy), u);
			float bottom = Mathf.Lerp(Gradient(x0, y0 + 1, seed, fx, fy - 1), Gradient(x0 + 1, y0 + 1, seed, fx - 1, fy - 1), u);
			return Math.Clamp(Mathf.Lerp(top, bottom, v) * 1.4f, -1f, 1f);
		}

		private static float Gradient(int x, int y, uint seed, float dx, float dy)
		{
			uint h = Mix(seed ^ Mix((uint)x ^ Mix((uint)y)));
			float angle = h / (float)uint.MaxValue * 2f * MathF.PI;
			return MathF.Cos(angle) * dx + MathF.Sin(angle) * dy;
		}

		private static uint Mix(uint h)
		{
			h ^= h >> 16;
			h *= 0x7FEB352Du;
			h ^= h >> 15;
			h *= 0x846CA68Bu;
			return h ^ (h >> 16);
		}
	}

	/// <summary>A* over every cell of Region, all of them walkable, steps of cost one or the square root of two.</summary>
	public class AStarGrid2D : RefCounted
	{
		public enum DiagonalModeEnum { Always, Never, AtLeastOneWalkable, OnlyIfNoObstacles, Max }

		private Rect2I region;
		private bool dirty = true;

		public Rect2I Region { get => region; set { region = value; dirty = true; } }
		public Vector2I CellSize { get; set; } = Vector2I.One;
		public DiagonalModeEnum DiagonalMode { get; set; }

		public void Update() => dirty = false;

		public Godot.Collections.Array<Vector2I> GetIdPath(Vector2I fromId, Vector2I toId, bool allowPartialPath = false)
		{
			if (dirty)
			{
				GD.PrintErr("Grid is not initialized. Call the update method.");
				return new();
			}
			if (!region.HasPoint(fromId) || !region.HasPoint(toId))
			{
				GD.PrintErr($"Can't get id path. Point {(region.HasPoint(fromId) ? toId : fromId)} out of bounds {region}.");
				return new();
			}
			var cost = new Dictionary<Vector2I, float> { [fromId] = 0 };
			var cameFrom = new Dictionary<Vector2I, Vector2I>();
			var open = new PriorityQueue<Vector2I, float>();
			open.Enqueue(fromId, 0);
			while (open.TryDequeue(out var current, out _) && current != toId)
			{
				for (int dx = -1; dx <= 1; dx++)
					for (int dy = -1; dy <= 1; dy++)
					{
						var next = current + new Vector2I(dx, dy);
						// Every mode but Never allows diagonal steps, which matches Godot only
						// because no cell can be made solid here.
						if (next == current || !region.HasPoint(next) || (DiagonalMode == DiagonalModeEnum.Never && dx != 0 && dy != 0)) continue;
						float nextCost = cost[current] + ((Vector2)(next - current)).Length();
						if (cost.TryGetValue(next, out var known) && known <= nextCost) continue;
						cost[next] = nextCost;
						cameFrom[next] = current;
						open.Enqueue(next, nextCost + ((Vector2)(toId - next)).Length());
					}
			}
			var path = new List<Vector2I> { toId };
			while (path[0] != fromId) path.Insert(0, cameFrom[path[0]]);
			return new(path);
		}
	}

	public static class ResourceLoader
	{
		public enum CacheMode { Ignore, Reuse, Replace, IgnoreDeep, ReplaceDeep }

		private static readonly Dictionary<string, Resource> cache = new();

		/// <summary>
		/// Art is a blank placeholder, a scene comes from its registered builder, and any other
		/// resource is read from its text file under res://, the program's base directory.
		/// </summary>
		public static T Load<T>(string path, string typeHint = null, CacheMode cacheMode = CacheMode.Reuse) where T : class
		{
			// cacheMode is ignored and a loaded path always comes back from the cache, whereas
			// Godot loads it again for the Ignore and Replace modes.
			if (!cache.TryGetValue(path, out var resource))
			{
				if (typeof(Texture2D).IsAssignableFrom(typeof(T)) || typeof(T) == typeof(TileSet) || typeof(T) == typeof(Shader))
					resource = (Resource)Activator.CreateInstance(typeof(T));
				else if (typeof(T) == typeof(PackedScene))
					resource = PackedScene.Builders.ContainsKey(path) ? new PackedScene() : null;
				else
					resource = ReadTextResource(path);
				if (resource == null)
				{
					GD.PrintErr($"Cannot load resource \"{path}\".");
					return null;
				}
				resource.ResourcePath = path;
				cache[path] = resource;
			}
			return resource as T;
		}

		private static Resource ReadTextResource(string path)
		{
			string file = Path.Combine(AppContext.BaseDirectory, path.Replace("res://", ""));
			if (!File.Exists(file)) return null;
			var external = new Dictionary<string, (string type, string path)>();
			Resource resource = null;
			foreach (var line in File.ReadLines(file).Select(l => l.Trim()))
			{
				if (line.StartsWith("[gd_resource"))
				{
					var scriptClass = Attribute(line, "script_class");
					if (scriptClass == null || !ScriptManagerBridge.ScriptClasses.TryGetValue(scriptClass, out var type)) return null;
					resource = (Resource)Activator.CreateInstance(type, true);
				}
				else if (line.StartsWith("[ext_resource"))
					external[Attribute(line, "id")] = (Attribute(line, "type"), Attribute(line, "path"));
				else if (resource != null && line.Contains(" = ") && !line.StartsWith("script "))
				{
					var (name, text) = (line[..line.IndexOf(" = ")], line[(line.IndexOf(" = ") + 3)..]);
					var property = resource.GetType().GetProperty(name);
					property?.SetValue(resource, ParseValue(text, property.PropertyType, external));
				}
			}
			return resource;
		}

		private static string Attribute(string line, string name) =>
			Regex.Match(line, name + "=\"([^\"]*)\"") is { Success: true } m ? m.Groups[1].Value : null;

		private static object ParseValue(string text, Type type, Dictionary<string, (string type, string path)> external)
		{
			if (text.StartsWith('"')) return Regex.Unescape(text[1..^1]);
			if (text.StartsWith("ExtResource("))
			{
				var (resourceType, resourcePath) = external[text.Split('"')[1]];
				return resourceType == "Texture2D" ? Load<Texture2D>(resourcePath) : Load<Resource>(resourcePath);
			}
			if (text.StartsWith("Color("))
			{
				var c = text[6..^1].Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
				return new Color(c[0], c[1], c[2], c[3]);
			}
			return Convert.ChangeType(text == "true" || text == "false" ? bool.Parse(text) : double.Parse(text, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
		}
	}
}
