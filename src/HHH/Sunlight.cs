/*
 * Derives the phase of day from a WorldTime's hour and raises dawn or dusk callbacks when the
 * clock ticks onto sunrise or sunset. It subscribes to the clock's hour callback in its
 * constructor, so events fire only once that clock is advancing.
 */
namespace HHH
{
    public enum TwilightPhase { Dawn, Day, Dusk, Night }
    
    public class Sunlight
    {
        private WorldTime time;
                
        public VoidEventHandler OnChangeToDawn, OnChangeToDusk;
        public float DarknessLevel = 0.9f;
        public float AmbientBrightness = 0;
        public Sunlight(WorldTime _time)
        {
            time = _time;

            // The += keeps any other hour-change subscribers attached.
            time.OnHourChange += CheckForDawnOrDusk;
        }
        public TwilightPhase TwilightPhase
        {
            get
            {
                // With sunrise at 6 and sunset at 18, hours 0–5 and 19 and above are Night, 6 is
                // Dawn, 18 is Dusk, and 7–17 are Day.
                if (time.Hour < time.EquatorSunrise || time.Hour > time.EquatorSunset) return TwilightPhase.Night;
                else if (time.Hour == time.EquatorSunrise) return TwilightPhase.Dawn;
                else if (time.Hour == time.EquatorSunset) return TwilightPhase.Dusk;
                else return TwilightPhase.Day;
            }
        }
        /// <summary>
        /// This runs only on hour ticks; a SetTime jump raises OnTimeChanged, not OnHourChange, so
        /// it raises neither event.
        /// </summary>
        private void CheckForDawnOrDusk()
        {
            if (time.Hour == time.EquatorSunrise) {
                OnChangeToDawn?.Invoke();
            }
            else if (time.Hour == time.EquatorSunset)
            {
                OnChangeToDusk?.Invoke();
            }
        }        
    }
}
