/*
 * A custom SceneTree serves as the main loop. On initialization it builds a dependency-injection
 * host whose services are all singletons, stores it in a static field, and then loads the game
 * scene. Nodes fetch services through the static Inject, which returns null or default until the
 * host exists or when a type is not registered. ChunkLayers collects the singleton layer instances
 * into ordered groups.
 */
using Godot;
using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace HHH
{
	public partial class Program : SceneTree
	{
		private static IHost? _host;
		private bool intialized = false;
		private bool fullscreen = false;

		public Program()
		{

		}

		public async override void _Initialize()
		{
			// The flag keeps a repeat call from building a second host.
			if (intialized) return;
			GD.Print("initialize custom driver");
			intialized = true;

			var builder = Host.CreateDefaultBuilder();
			builder.ConfigureServices((services) =>
			{
				services
				.AddSingleton<WorldGenerator>()
				.AddSingleton<WorldTime>()
				.AddSingleton<Sunlight>()
				.AddSingleton<AvatarThoughts>()
				.AddSingleton<Avatar>()
				.AddSingleton<UI>()
				.AddSingleton<MapService>()
				.AddSingleton<PathingCalulator>()
				.AddSingleton<FruitService>()

				.AddSingleton<SoilTileMapChunkLayer>()
				.AddSingleton<OceanTileMapChunkLayer>()
				.AddSingleton<GrassMultiMeshChunkLayer>()
				.AddSingleton<FoodPlaceholderNode2DChunkLayer>()
				.AddSingleton<TreeNode2DChunkLayer>()
				.AddSingleton<TribeEntityChunkLayer>()

				.AddSingleton<ChunkLayers>();
			});

			var host = builder.Build();
			// _host is assigned before the scene change, so nodes in the game scene can call
			// Inject during _Ready.
			_host = host;
			ChangeSceneToFile("res://scenes/Game.tscn");

			if (fullscreen) DisplayServer.WindowSetMode(DisplayServer.WindowMode.Fullscreen);

			// _Initialize is async void, so the engine does not wait here. The host runs until it
			// shuts down.
			await host.RunAsync();
		}

		/// <summary>
		/// An error is printed only when the host exists but the type is missing. Before the host
		/// is built, the method quietly returns default.
		/// </summary>
		public static T? Inject<T>()
		{
			if (_host is not null)
			{
				if (_host.Services.GetService<T>() is T service)
				{
					return service;
				}
				GD.PrintErr("Error: The service " + typeof(T).ToString() + " is not registered.");
			}

			return default;
		}
	}

	public class ChunkLayers
	{
		public IChunkLayer[] AllLayers { get; private set; }
		public IChunkLayer[] GroundLayers { get; private set; }
		public IChunkLayer[] FloorLayers { get; private set; }
		public IChunkLayer[] EntityLayers { get; private set; }

		public ChunkLayers(
			SoilTileMapChunkLayer soil,
			OceanTileMapChunkLayer ocean,
			GrassMultiMeshChunkLayer grass,
			FoodPlaceholderNode2DChunkLayer debugFood,
			TreeNode2DChunkLayer deadTrees,
			TribeEntityChunkLayer tribe
		)
		{
			GroundLayers = [soil, ocean];
			FloorLayers = [grass, debugFood, deadTrees];
			EntityLayers = [tribe];
			// AllLayers keeps the order ground, floor, entity, and each layer appears once.
			AllLayers = [.. GroundLayers, .. FloorLayers, .. EntityLayers];
		}
	}
}
