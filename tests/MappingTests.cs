using System;
using System.Linq;
using AutoMapper;
using BelleVex.SA.Common.Dtos;
using BelleVex.SA.Common.Entities;
using BelleVex.SA.Common.Mapping;
using Xunit;

namespace BelleVex.Tests
{
    public class MappingTests
    {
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
        public void TicketFlagsTravelAsNumbersAndBack()
        {
            var mapper = CreateMapper();
            var dto = new TicketDto { Id = "T1", IsPrivate = true, IsGroup = false };

            var entity = mapper.Map<Ticket>(dto);

            Assert.Equal(1, entity.IsPrivate);
            Assert.Equal(0, entity.IsGroup);
            Assert.True(mapper.Map<TicketDto>(entity).IsPrivate);
        }
    }
}
