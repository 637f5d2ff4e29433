using System;
using x.common.Net.Extensions;
using Xunit;

namespace Backend.Tests
{
    public class XCommonNetTests
    {
        [Fact]
        public void AddWorkdays_SkipsWeekendAndHolidaysOfTheState()
        {
            // Do 28.03.2024 + 1: Karfreitag, Wochenende, Ostermontag -> Di 02.04.2024
            Assert.Equal(new DateTime(2024, 4, 2), new DateTime(2024, 3, 28).AddWorkdays(1, 71, false));
            // Fronleichnam 30.05.2024 gilt in Bayern (71), nicht in Berlin (72)
            Assert.Equal(new DateTime(2024, 5, 31), new DateTime(2024, 5, 29).AddWorkdays(1, 71, false));
            Assert.Equal(new DateTime(2024, 5, 30), new DateTime(2024, 5, 29).AddWorkdays(1, 72, false));
            // Buss- und Bettag 20.11.2024 nur in Sachsen (98); rueckwaerts mit Samstag als Werktag
            Assert.Equal(new DateTime(2024, 11, 19), new DateTime(2024, 11, 21).AddWorkdays(-1, 98, true));
            // ueber Neujahr hinweg
            Assert.Equal(new DateTime(2025, 1, 2), new DateTime(2024, 12, 31).AddWorkdays(1, 0, false));
        }

        [Fact]
        public void ToPassedTimeString_CountsWholeDaysWhenNowHasATimeOfDay()
        {
            // "now" in the morning of Mi 15.05.2024; a date two days ahead is "übermorgen", not "in 0 Monaten"
            var jetzt = new DateTime(2024, 5, 15, 10, 30, 0);
            Assert.Equal("übermorgen", new DateTime(2024, 5, 17).ToPassedTimeString(jetzt));
            Assert.Equal("morgen", new DateTime(2024, 5, 16).ToPassedTimeString(jetzt));
            Assert.Equal("in 5 Tagen", new DateTime(2024, 5, 20).ToPassedTimeString(jetzt));
        }
    }
}
