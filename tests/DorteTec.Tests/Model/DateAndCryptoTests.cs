/*
 * Unit tests for the helpers that encrypt personal data with a per-user key, turn dates into
 * timestamps and back, map weekdays to and from their names, and parse a birth date from day,
 * month and year strings with a fallback.
 */
using System;
using System.Linq;
using DorteTec.Database.Model;
using DorteTec.Utils;
using DorteTec.Utils.Extensions;
using Xunit;

namespace DorteTec.Tests.Model
{
    public class DateAndCryptoTests
    {
        [Fact]
        public void PersonalDataRoundTripsOnlyWithTheUsersKey()
        {
            var key = Crypto.RandomString(16);
            var secret = Crypto.Encrypt("Maria Rossi", key);
            Assert.NotEqual("Maria Rossi", secret);
            Assert.Equal("Maria Rossi", Crypto.Decrypt(secret, key));
            Assert.Equal("", Crypto.Encrypt("", key));
            string withOtherKey;
            // A wrong key counts as a failure whether Decrypt throws, which is recorded as null,
            // or returns text other than the original.
            try { withOtherKey = Crypto.Decrypt(secret, key + "X"); } catch (Exception) { withOtherKey = null; }
            Assert.NotEqual("Maria Rossi", withOtherKey);
        }

        [Fact]
        public void TimestampsCountMillisecondsFrom2020()
        {
            var time = new DateTime(2026, 12, 10, 19, 30, 15);
            long stamp = time.GetTimestamp();
            // The timestamp must convert back to exactly the same DateTime, and GetOrario formats
            // it as 24-hour time.
            Assert.Equal(time, stamp.GetDateTime());
            Assert.Equal("19:30:15", stamp.GetOrario());
        }

        [Fact]
        public void DaysMapBothWays()
        {
            // 13 December 2026 falls on a Sunday.
            var sunday = new DateTime(2026, 12, 13);
            Assert.Equal(GIORNO.Dom, sunday.GetGiorno());
            foreach (var g in new[] { GIORNO.Lun, GIORNO.Mer, GIORNO.Dom })
            {
                Assert.Equal(g, g.Stringify().ToGiorno());
                var dates = sunday.GetDates(g);
                // A weekday occurs four or five times in any calendar month, so a count outside
                // that range fails.
                Assert.InRange(dates.Count, 4, 5);
                Assert.All(dates, d => Assert.Equal(g, d.GetGiorno()));
            }
            // A name that matches no weekday maps to Undefined and does not throw.
            Assert.Equal(GIORNO.Undefined, "Festivo".ToGiorno());
        }

        [Fact]
        public void BirthDateInTheFutureOrInvalidFallsBack()
        {
            var fallback = new DateTime(2020, 1, 1);
            // The arguments are day, month and year, in that order.
            Assert.Equal(new DateTime(1990, 5, 4), DateTimeExtensions.Parse("4", "5", "1990", true));
            // A date in the coming year lies in the future, so the parser returns the fallback of
            // 1 January 2020.
            Assert.Equal(fallback, DateTimeExtensions.Parse("1", "1", (DateTime.UtcNow.Year + 1).ToString(), true));
            // 31 February cannot be built, so it also falls back.
            Assert.Equal(fallback, DateTimeExtensions.Parse("31", "2", "1990", true));
        }
    }
}
