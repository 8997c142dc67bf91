/*
 * Checks the AutoMapper profiles between DTOs and entities, a few entity rules, and the JSON
 * TimeSpan converter. One test builds its configuration from the AutoMapperProfile types in the
 * assembly that declares it. Another uses the app's own AutoMapperConfiguration, so a profile left
 * out of either path shows up as a failed map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using BelleVex.SA.Common;
using BelleVex.SA.Common.Dtos;
using BelleVex.SA.Common.Entities;
using BelleVex.SA.Common.Enums;
using BelleVex.SA.Common.Mapping;
using Newtonsoft.Json;
using Xunit;

namespace BelleVex.Tests
{
    public class MappingTests
    {
        /// <summary>
        /// Finds the profile types with IsAssignableFrom and hands each one to AddProfile by type,
        /// so no instances are made here.
        /// </summary>
        private static IMapper CreateMapper()
        {
            // As the app adds them: every AutoMapperProfile of the loaded assemblies.
            var profiles = typeof(AutoMapperProfile).Assembly.GetTypes().Where(t => typeof(AutoMapperProfile).IsAssignableFrom(t));
            return new MapperConfiguration(cfg => { foreach (var profile in profiles) cfg.AddProfile(profile); }).CreateMapper();
        }

        [Fact]
        public void CustomerRoundTripKeepsValuesAndThePhotoPlaceholderRule()
        {
            var mapper = CreateMapper();
            var dto = new CustomerDto { Id = "C1", Client = "demo", UpdatedAt = new DateTime(2026, 12, 1, 9, 30, 0), FirstName = "Anna", Mobile = "+43 1", AddressTypeContact = 1, ImageUrl = "" };

            // Maps in and back out to check both directions. Id becomes UUID and UpdatedAt becomes
            // SyncTime. An empty ImageUrl becomes the placeholder image name on the way in and an
            // empty string again on the way out.
            var entity = mapper.Map<Customer>(dto);
            var back = mapper.Map<CustomerDto>(entity);

            Assert.Equal("C1", entity.UUID);
            Assert.Equal("empty_user_96.png", entity.ImageUrl);
            Assert.Equal(dto.UpdatedAt, entity.SyncTime);
            Assert.Equal("", back.ImageUrl);
            Assert.Equal(new[] { "C1", "demo", "Anna", "+43 1" }, new[] { back.Id, back.Client, back.FirstName, back.Mobile });
            Assert.Equal(1, back.AddressTypeContact);
        }

        [Fact]
        public void AppConfigurationMapsATicketWithItsDatesAndLevels()
        {
            var mapper = new BelleVex.SA.Configuration.AutoMapperConfiguration().Configure();
            var dto = new TicketDto
            {
                Id = "T1",
                IsPrivate = true,
                CustomerName = "Anna Berg",
                MeetingTime1 = new TimeSpan(9, 30, 0),
                Dates = new List<DateDto> { new DateDto { Id = "D1", TicketId = "T1", Start = new DateTime(2026, 12, 14, 10, 0, 0), End = new DateTime(2026, 12, 14, 12, 0, 0) } },
                Levels = new List<TicketLevelDto>
                {
                    new TicketLevelDto { Id = "L2", Name = "Parallel turns", Language = "DE", Type = "Stars", Rating = 3, Sorting = 2, Category = "Technique" },
                    new TicketLevelDto { Id = "L1", Name = "Snow plough", Language = "de", Type = "Smiley", Rating = 1, Sorting = 1, Category = "Technique" },
                    new TicketLevelDto { Id = "L3", Name = "Snow plough", Language = "EN", Type = "Smiley", Sorting = 1 },
                },
            };

            var ticket = mapper.Map<Ticket>(dto);

            // The DTO booleans become the doubles 1 and 0, and IsGroup gets 0 although this test
            // sets only IsPrivate.
            Assert.Equal((1d, 0d), (ticket.IsPrivate.Value, ticket.IsGroup.Value));
            Assert.Equal(new DateTime(2026, 12, 14, 10, 0, 0), ticket.Dates.Single().Start);
            // A MeetingTime1 of 9 h 30 min comes out as the text 09:30.
            Assert.Equal("09:30", ticket.MeetingTime);
            // GermanLevels keeps only levels whose Language is DE in either case, so L3 in EN
            // drops out. They come out as L1 then L2, the reverse of the DTO list, matching their
            // Sorting values of 1 and 2.
            Assert.Equal(new[] { "L1", "L2" }, ticket.GermanLevels.Select(x => x.UUID));
            // Both kept levels share the Technique category, and only the first of them is marked
            // StartCategory.
            Assert.Equal(new[] { true, false }, ticket.GermanLevels.Select(x => x.StartCategory));
            // Type Stars and Type Smiley each set their own flag, and StrictRating carries the
            // star level's rating of 3.
            Assert.True(ticket.GermanLevels[1].IsStarRating && ticket.GermanLevels[0].IsSmileyRating);
            Assert.Equal(3, ticket.GermanLevels[1].StrictRating);
            Assert.True(mapper.Map<TicketDto>(ticket).IsPrivate);
        }

        [Fact]
        public void EntitiesTakeTheServersValidityAndReadAnEmptySkiRaceChangeAsARemoval()
        {
            var item = new TimeRecordingTicketItem { UUID = "TI1", TicketValidFrom = new DateTime(2026, 12, 1), TicketValidUntil = new DateTime(2026, 12, 5) };

            // UpdateEntity takes both validity dates from the passed entity, replacing the older
            // range with the newer one.
            item.UpdateEntity(new TimeRecordingTicketItem { UUID = "TI1", TicketValidFrom = new DateTime(2026, 12, 10), TicketValidUntil = new DateTime(2026, 12, 20) });

            Assert.Equal((new DateTime(2026, 12, 10), new DateTime(2026, 12, 20)), (item.TicketValidFrom.Value, item.TicketValidUntil.Value));
            // A ski race change with no change type counts as a removal, while the type
            // nachmeldung makes it an addition.
            Assert.Equal(UserRequestType.SkiRaceRemove, new UserRequest { IsSkiRaceChange = 1 }.ListType);
            Assert.Equal(UserRequestType.SkiRaceAdd, new UserRequest { IsSkiRaceChange = 1, SkiRaceChangeType = "nachmeldung" }.ListType);
        }

        [Fact]
        public void TimeSpansOfADayOrMoreAndNegativeOnesSurviveJson()
        {
            // The three spans are a time of day, one day and one hour, and minus one hour; each is
            // serialized and read back to an equal value.
            foreach (var span in new TimeSpan?[] { new TimeSpan(8, 30, 0), new TimeSpan(1, 1, 0, 0), TimeSpan.FromHours(-1) })
            {
                string json = JsonConvert.SerializeObject(new Timed { Span = span });

                Assert.Equal(span, JsonConvert.DeserializeObject<Timed>(json).Span);
            }
            // The converter writes hours, minutes, seconds and four fractional digits as a JSON
            // string.
            Assert.Equal("{\"Span\":\"08:30:00.0000\"}", JsonConvert.SerializeObject(new Timed { Span = new TimeSpan(8, 30, 0) }));
        }

        /// <summary>
        /// Carries one nullable TimeSpan with the converter attached, so plain JsonConvert calls
        /// exercise the converter.
        /// </summary>
        private class Timed
        {
            [JsonConverter(typeof(TimeSpanConverter))]
            public TimeSpan? Span { get; set; }
        }
    }
}
