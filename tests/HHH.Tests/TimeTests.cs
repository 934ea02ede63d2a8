/*
 * Xunit tests for WorldTime's clock and its rollovers, Sunlight's light and shadow through the
 * day, Need decay and its threshold events, the thoughts tab, and the campfire flicker. Most tests
 * advance a Debug World frame by frame and read the services fetched with Inject. From the
 * asserts, one game minute takes 15 frames at the default time scale.
 */
using System.Collections.Generic;
using System.Linq;
using Godot;
using Play;
using Xunit;
using static HHH.Tests.Start;

namespace HHH.Tests
{
	public class TimeTests
	{
		[Fact]
		public void Every_quarter_second_is_a_minute_rolling_into_hours_days_and_years()
		{
			// Nine frames in, the clock is halfway between two ticks.
			var game = DebugWorld(frames: 9);
			var time = Inject<WorldTime>();

			game.Frames(60);
			// Sixty frames are four minutes, so 5:59 becomes 6:03.
			Assert.Equal((6, 3), (time.Hour, time.Minute));

			// The argument order is minute, hour, day and year. One more minute rolls 23:59 on day
			// 15 into day 0 of the next year, so a year holds days 0 to 15.
			time.SetTime(59, 23, 15, 0);
			game.Frames(15);
			Assert.Equal((0, 0, 0, 1), (time.Minute, time.Hour, time.Day, time.Year));
		}

		[Fact]
		public void Clock_settings_roll_over_and_skipping_the_night_lands_at_seven()
		{
			var time = new WorldTime();

			// Thirty hours carry one day, which pushes day 15 past the end of year 0, leaving 6:00
			// on day 0 of year 1.
			time.SetTime(0, 30, 15, 0);
			Assert.Equal((6, 0, 1), (time.Hour, time.Day, time.Year));
			// From 6:00 the skip lands on the next day. From 3:00 (below), it lands later the same
			// day.
			time.SkipToMorning();
			Assert.Equal((7, 1), (time.Hour, time.Day));
			time.SetTime(0, 3, 2, 0);
			time.SkipToMorning();
			Assert.Equal((7, 2), (time.Hour, time.Day));
		}

		[Fact]
		public void Sunlight_is_dark_at_night_blends_over_dawn_and_dusk_and_the_shadow_follows_the_day()
		{
			var game = DebugWorld(frames: 9);
			var time = Inject<WorldTime>();
			var sunlight = Inject<Sunlight>();
			var sun = game.Node<DirectionalLight2D>("World/Sunlight");
			var shadow = (ShaderMaterial)game.Node<ShadowsController>("World/Shadows").Material;
			Assert.Equal(sunlight.DarknessLevel, sun.Energy);

			// At ten times speed, 50 frames are roughly 33 game minutes, which puts the clock
			// inside the dawn hour.
			Engine.TimeScale = 10;
			game.Frames(50);
			Assert.Equal(TwilightPhase.Dawn, sunlight.TwilightPhase);
			Assert.InRange(time.Minute, 20, 40);
			// During dawn, the sun's energy blends from the darkness level toward ambient
			// brightness by the fraction of the hour gone.
			Assert.Equal(Mathf.Lerp(sunlight.DarknessLevel, sunlight.AmbientBrightness, time.Minute / 60f), sun.Energy, 4);
			Assert.Equal(time.DayAsPercent() * 720, shadow.GetShaderParameter("angle").As<float>(), 3);

			// Sixty more frames, about 40 minutes, carry the clock past dawn into full day.
			game.Frames(60);
			Assert.Equal((TwilightPhase.Day, sunlight.AmbientBrightness), (sunlight.TwilightPhase, sun.Energy));

			// From 17:50, 120 frames, about 80 minutes, reach past 19:00, where night holds the
			// darkness level.
			time.SetTime(50, 17, time.Day, time.Year);
			game.Frames(120);
			Assert.Equal((TwilightPhase.Night, sunlight.DarknessLevel), (sunlight.TwilightPhase, sun.Energy));
		}

		[Fact]
		public void Needs_fall_each_minute_and_their_thoughts_come_and_go_with_thresholds()
		{
			var game = DebugWorld(frames: 9);
			var avatar = Inject<Avatar>();
			var hunger = avatar.Needs.Single(n => n.Name == "Hunger");
			var boxes = game.Node<Node>("UI/HUD/Thoughts/ThoughtContainer");

			// Set just above the 80 threshold, so that the next minute's tick crosses it.
			hunger.CurrentValue = 80.1f;
			game.Frames(15);
			// One minute of hunger decay takes 0.25, so 80.1 becomes 79.85. Sleepiness starts at
			// 100 and loses 0.125.
			Assert.Equal(79.85f, hunger.CurrentValue, 3);
			Assert.Equal(99.875f, avatar.Needs.Single(n => n.Name == "Sleepiness").CurrentValue, 3);
			Assert.Contains(hunger, Inject<AvatarThoughts>().Thoughts);
			Assert.Equal("Hunger", boxes.GetChildren().Single().GetMeta("thought").As<Thought>().Name);

			// Raising hunger to 89.85 lifts it back over 80, and the thought box goes away without
			// waiting for a frame.
			avatar.SatiateNeed("Hunger", 10);
			Assert.Empty(boxes.GetChildren());
		}

		[Fact]
		public void A_need_fires_once_for_each_threshold_one_step_crosses()
		{
			// Desription is the member name as it stands.
			var need = new Need { Name = "Test", Desription = "", Thresholds = [80, 60, 40], DecayRatePerMinute = 50 };
			int passed = 0, reduced = 0;
			need.OnPassThreshold += () => passed++;
			need.OnReduceThreshold += () => reduced++;

			// At 50 a minute, the value goes 100, 50, 0, 0. The first step crosses 80 and 60 and
			// fires twice, and the second crosses 40 and fires once.
			need.ProcessDecayPerMinute();
			need.ProcessDecayPerMinute();
			need.ProcessDecayPerMinute();
			Assert.Equal((0f, 3), (need.CurrentValue, passed));

			// From 0, satiating by 150 caps at 100 and crosses all three thresholds back, firing
			// the reduce event three times.
			need.Satiate(150);
			Assert.Equal((100f, 3), (need.CurrentValue, reduced));
		}

		[Fact]
		public void H_slides_the_thoughts_tab_out_and_back()
		{
			var game = DebugWorld();
			var tab = game.Node<NinePatchRect>("UI/HUD/Thoughts");
			float x = tab.Position.X;

			game.Run("H");
			game.Frames(10);
			// Once out, the tab has moved right by its scaled width, less 45 pixels.
			Assert.Equal(x + tab.Size.X * tab.Scale.X - 45, tab.Position.X, 3);
			game.Run("H");
			game.Frames(10);
			Assert.Equal(x, tab.Position.X, 3);
		}

		[Fact]
		public void Campfire_plays_and_flickers_between_six_tenths_and_full_opacity()
		{
			var game = DebugWorld();
			var fire = game.Node<FireAutoPlay>("World/Campfire");
			var alphas = new List<float>();

			for (int i = 0; i < 30; i++)
			{
				game.Frames(1);
				alphas.Add(fire.SelfModulate.A);
			}

			Assert.True(fire.IsPlaying());
			Assert.Equal("default", (string)fire.Animation);
			Assert.All(alphas, a => Assert.InRange(a, 0.6f, 1f));
			// At least two different alphas show that the light flickers rather than holding one
			// value.
			Assert.True(alphas.Distinct().Count() > 1);
		}
	}
}
