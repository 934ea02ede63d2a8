using Godot;

namespace HHH
{
  public partial class SunlightController : DirectionalLight2D
  {
    private WorldTime time;
    private Sunlight sunlight;
    /// <summary>
    /// True while dawn or dusk is running, so that the energy is updated every frame.
    /// </summary>
    private bool sunIsRisingOrSetting = false;

    // Because the nodes will fetch this data in _Ready() and need to have the necessary data by then.
    private SunlightController()
    {
      time = Program.Inject<WorldTime>();
      sunlight = Program.Inject<Sunlight>();
    }

    public override void _Ready()
    {
      // Subscribe to the time's change event, to update the effects of the day at each tick of time.
      if (time != null)
      {
        // Starting the game exactly at sunrise or sunset hour begins the per-frame blending at
        // once.
        if (time.Hour == time.EquatorSunrise || time.Hour == time.EquatorSunset)
          sunIsRisingOrSetting = true;
        // Each time tick snaps the energy to full day or full night. During the twilight phases
        // this does nothing.
        time.OnTimeChanged += InitSunlightLevel;
      }
      if (sunlight != null)
      {
        sunlight.OnChangeToDawn += HandleSunRisingOrSetting;
        sunlight.OnChangeToDusk += HandleSunRisingOrSetting;
      }
      // Sets the starting energy before the first time tick arrives.
      InitSunlightLevel();
    }

    public override void _Process(double delta)
    {
      if (sunIsRisingOrSetting)
      {
        HandleSunRisingOrSetting();
      }
    }

    private void InitSunlightLevel()
    {
      if (sunlight != null)
      {
        if (sunlight.TwilightPhase == TwilightPhase.Day)
        {
          Energy = sunlight.AmbientBrightness;
        }
        else if (sunlight.TwilightPhase == TwilightPhase.Night)
        {
          Energy = sunlight.DarknessLevel;
        }
      }
    }

    /// <summary>
    /// Blends over the hour by minute. At dawn with DarknessLevel 0.2, AmbientBrightness 1 and
    /// minute 30, the energy is 0.6.
    /// </summary>
    private void HandleSunRisingOrSetting()
    {
      if (time != null && sunlight != null)
      {
        if (sunlight.TwilightPhase == TwilightPhase.Dawn)
        {
          // lerp from the night energy to the day energy over 60 minutes
          Energy = Mathf.Lerp(sunlight.DarknessLevel, sunlight.AmbientBrightness, time.Minute / 60f);
        }
        else if (sunlight.TwilightPhase == TwilightPhase.Dusk)
        {
          // lerp from the day energy to the night energy over 60 minutes
          Energy = Mathf.Lerp(sunlight.AmbientBrightness, sunlight.DarknessLevel, time.Minute / 60f);
        }
        // Keeps per-frame updates running until the phase reaches Day or Night, which then gets its
        // full level.
        sunIsRisingOrSetting = true;
        if (sunlight.TwilightPhase == TwilightPhase.Day || sunlight.TwilightPhase == TwilightPhase.Night)
        {
          sunIsRisingOrSetting = false;
          InitSunlightLevel();
        }
      }
    }
  }
}
