/*
 * Defines the two AutoMapper maps between the User entity and UserDto, in both directions. The
 * entity's UUID becomes the DTO's Id and back. ToSendEmail is turned from a nullable number on the
 * entity into a bool on the DTO, and back into 1 or 0. Going to the DTO, only the listed members
 * are set. Going to the entity, any member whose source value is null is skipped, so mapping a DTO
 * onto an existing entity keeps that entity's current value for it.
 */
using AutoMapper;
using BelleVex.SA.Common.Dtos;
using BelleVex.SA.Common.Entities;

namespace BelleVex.SA.Common.Mapping
{
    public class UserMapping : AutoMapperProfile
    {
        /// <summary>
        /// The constructor registers both maps; they are built when the profile is created, not
        /// when a mapping runs.
        /// </summary>
        public UserMapping() : base()
        {

            // ToSendEmail is true only for a value above zero: 1 gives true, while null, 0 or -1
            // give false. ForAllOtherMembers(Ignore) leaves every unlisted DTO member at its
            // default, so a new DTO property stays empty until a ForMember line is added here.
            CreateMap<User, UserDto>()
                .ForMember(a => a.Id, b => b.MapFrom(c => c.UUID))
                .ForMember(a => a.FirstName, b => b.MapFrom(c => c.FirstName))
                .ForMember(a => a.LastName, b => b.MapFrom(c => c.LastName))
                .ForMember(a => a.Username, b => b.MapFrom(c => c.Username))
                .ForMember(a => a.Password, b => b.MapFrom(c => c.Password))
                .ForMember(a => a.Role, b => b.MapFrom(c => c.Role))
                .ForMember(a => a.Client, b => b.MapFrom(c => c.Client))
                
                .ForMember(a => a.IsCustomer, b => b.MapFrom(c => c.IsCustomer))
                .ForMember(a => a.CustomerId, b => b.MapFrom(c => c.CustomerId))
                .ForMember(a => a.IsPersistent, b => b.MapFrom(c => c.IsPersistent))
                .ForMember(a => a.ToSendEmail, b => b.MapFrom(c => c.ToSendEmail.HasValue && c.ToSendEmail.Value > 0))

                .ForMember(a => a.IsGdpr1Confirmed, b => b.MapFrom(c => c.IsGdpr1Confirmed))
                .ForMember(a => a.IsGdpr2Confirmed, b => b.MapFrom(c => c.IsGdpr2Confirmed))
                .ForMember(a => a.IsGdpr3Confirmed, b => b.MapFrom(c => c.IsGdpr3Confirmed))
                .ForMember(a => a.IsGdpr4Confirmed, b => b.MapFrom(c => c.IsGdpr4Confirmed))
                .ForMember(a => a.IsGdpr5Confirmed, b => b.MapFrom(c => c.IsGdpr5Confirmed))
                .ForMember(a => a.Message, b => b.MapFrom(c => c.Message))
                .ForMember(a => a.Gdpr1ConfirmedAt, b => b.MapFrom(c => c.Gdpr1ConfirmedAt))
                .ForMember(a => a.Gdpr2ConfirmedAt, b => b.MapFrom(c => c.Gdpr2ConfirmedAt))
                .ForMember(a => a.Gdpr3ConfirmedAt, b => b.MapFrom(c => c.Gdpr3ConfirmedAt))
                .ForMember(a => a.Gdpr4ConfirmedAt, b => b.MapFrom(c => c.Gdpr4ConfirmedAt))
                .ForMember(a => a.Gdpr5ConfirmedAt, b => b.MapFrom(c => c.Gdpr5ConfirmedAt))
                .ForMember(a => a.UserConfiguration, b => b.MapFrom(c => c.UserConfiguration))
                .ForAllOtherMembers(x => x.Ignore())
                ;

            // ToSendEmail goes back as 1 or 0, so an entity value of 5 round-trips as true and
            // then 1. The Condition skips a member when its resolved source value is null, leaving
            // the destination untouched. Non-nullable values such as the bools and the 1/0 result
            // are never null, so they are always written. No Ignore rule follows the list, so
            // entity members not named here can still be filled by AutoMapper's name matching,
            // under the same null check.
            CreateMap<UserDto, User>()
                .ForMember(a => a.UUID, b => b.MapFrom(c => c.Id))
                .ForMember(a => a.FirstName, b => b.MapFrom(c => c.FirstName))
                .ForMember(a => a.LastName, b => b.MapFrom(c => c.LastName))
                .ForMember(a => a.Username, b => b.MapFrom(c => c.Username))
                .ForMember(a => a.Password, b => b.MapFrom(c => c.Password))
                .ForMember(a => a.Role, b => b.MapFrom(c => c.Role))
                .ForMember(a => a.Client, b => b.MapFrom(c => c.Client))

                .ForMember(a => a.IsCustomer, b => b.MapFrom(c => c.IsCustomer))
                .ForMember(a => a.CustomerId, b => b.MapFrom(c => c.CustomerId))
                .ForMember(a => a.IsPersistent, b => b.MapFrom(c => c.IsPersistent))
                .ForMember(a => a.ToSendEmail, b => b.MapFrom(c => c.ToSendEmail ? 1 : 0))
                .ForMember(a => a.IsGdpr1Confirmed, b => b.MapFrom(c => c.IsGdpr1Confirmed))
                .ForMember(a => a.IsGdpr2Confirmed, b => b.MapFrom(c => c.IsGdpr2Confirmed))
                .ForMember(a => a.IsGdpr3Confirmed, b => b.MapFrom(c => c.IsGdpr3Confirmed))
                .ForMember(a => a.IsGdpr4Confirmed, b => b.MapFrom(c => c.IsGdpr4Confirmed))
                .ForMember(a => a.IsGdpr5Confirmed, b => b.MapFrom(c => c.IsGdpr5Confirmed))
                .ForMember(a => a.Message, b => b.MapFrom(c => c.Message))
                .ForMember(a => a.Gdpr1ConfirmedAt, b => b.MapFrom(c => c.Gdpr1ConfirmedAt))
                .ForMember(a => a.Gdpr2ConfirmedAt, b => b.MapFrom(c => c.Gdpr2ConfirmedAt))
                .ForMember(a => a.Gdpr3ConfirmedAt, b => b.MapFrom(c => c.Gdpr3ConfirmedAt))
                .ForMember(a => a.Gdpr4ConfirmedAt, b => b.MapFrom(c => c.Gdpr4ConfirmedAt))
                .ForMember(a => a.Gdpr5ConfirmedAt, b => b.MapFrom(c => c.Gdpr5ConfirmedAt))
                .ForMember(a => a.UserConfiguration, b => b.MapFrom(c => c.UserConfiguration))

                .ForAllMembers(opts => opts
                                    .Condition(
                                        (src, dest, srcMember) => srcMember != null
                                    )
                                )
                ;
        }




    }
}
