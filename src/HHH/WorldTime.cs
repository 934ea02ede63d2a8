/*
 * Runs a game clock of minute, hour, day and year, with 60 minutes per hour, 24 hours per day and
 * 16 days per year. A Godot Timer wired by InitTimer advances it one minute per timeout, cascading
 * into hour, day and year rollovers and firing the minute and hour callbacks. SetTime and
 * SkipToMorning jump directly and fire only OnTimeChanged. It also derives noon, sunrise, sunset,
 * the elapsed fraction of the day and a 12-hour label.
 */
using Godot;

namespace HHH
{
    public class WorldTime
    {
        private static float SecondsPerGameMinuteByMinutesPerGameDay(float realMinutes)
        {
            // For a 6-minute day, 6 × 60 / 24 = 15 real seconds per game hour, and 15 / 60 = 0.25
            // seconds per game minute.
            float realSecondsPerGameHour = realMinutes * 60f / GameHoursPerGameDay;
            return realSecondsPerGameHour / GameMinutesPerGameHour;
        }
        private float SecondsPerGameMinute = SecondsPerGameMinuteByMinutesPerGameDay(6);
        public const int GameMinutesPerGameHour = 60;
        private const int GameHoursPerGameDay = 24;
        private const int DaysPerYear = 16;
        public VoidEventHandler OnHourChange, OnMinutePassed, OnTimeChanged;
        public int Minute { get; set; }
        public int Hour { get; set; }
        public int Day { get; set; }
        public int Year { get; set; }
        public int Noon => 12;
        public int EquatorSunrise => Noon / 2;
        public int EquatorSunset => Noon / 2 + Noon;
        public void SetTime(int minute, int hour, int day, int year)
        {
            Minute = minute;

            // Extra hours carry into days and extra days into years, while minutes are stored
            // without carrying. For example, hour 30, day 15, year 0 becomes Hour 6, Day 16 then
            // Year 1, and finally Day 0.
            Hour = hour % GameHoursPerGameDay;

            Day = day + hour / GameHoursPerGameDay;

            Year = year + Day / DaysPerYear;

            Day %= DaysPerYear;
                        
            OnTimeChanged?.Invoke();
        }
        public void SkipToMorning()
        {
            // Before 6 o'clock this jumps to 7:00 the same day; otherwise it goes to 7:00 the next
            // day, which SetTime rolls into a new year after day 15.
            if (Hour < EquatorSunrise)
            {
                SetTime(0, EquatorSunrise + 1, Day, Year);
            }
            else
            {
                SetTime(0, EquatorSunrise + 1, Day + 1, Year);
            }
        }
        public float DayAsPercent()
        {
            int gameMinutesPassed = Hour * GameMinutesPerGameHour + Minute;
            int gameMinutesInDay = GameHoursPerGameDay * GameMinutesPerGameHour;
            // For example, 18:30 is 1110 of 1440 minutes, about 0.77.
            return (float)gameMinutesPassed / gameMinutesInDay;
        }
        public string TimeAmPm()
        {
            // Hours 0 and 12 both give "0" and display as 12, so 0 shows "12 AM" and 13 shows "1
            // PM".
            var res = (Hour % Noon).ToString();
            if (res == "0") res = Noon.ToString();
            if (Hour % (Noon * 2) < Noon) res += " AM";
            else res += " PM";
            return res;
        }
        public void InitTimer(Timer _timer)
        {
            _timer.WaitTime = SecondsPerGameMinute;
            // Each call subscribes the handler once more, and the timer is not started here.
            _timer.Timeout += PassAMinute;
        }
        private void PassAMinute()
        {
            // On the last tick of an hour, OnMinutePassed listeners see Minute as 60 before it is
            // reset to 0.
            Minute++;
            OnMinutePassed?.Invoke();
            if (Minute % GameMinutesPerGameHour == 0)
            {
                Minute = 0;
                PassAnHour();
            }
        }
        private void PassAnHour()
        {
            // At midnight, OnHourChange listeners see Hour as 24 before the reset, which Sunlight
            // classifies as Night.
            Hour++;
            
            OnHourChange?.Invoke();

            if (Hour % GameHoursPerGameDay == 0)
            {
                Hour = 0;
                PassADay();
            }
        }
        private void PassADay()
        {
            Day++;
            // The year advances when Day reaches 16, after which Day restarts at 0.
            if (Day % DaysPerYear == 0)
            {
                Day = 0;
                PassAYear();
            }
        }
        private void PassAYear()
        {
            Year++;
        }
    }
}
