/*
 * Adds nothing to AutoMapper's Profile; ActivityMapping derives from it.
 */
using AutoMapper;

namespace BelleVex.SA.Common.Mapping
{
    public class AutoMapperProfile : Profile
    {
        public AutoMapperProfile()
        {


        }
    }
}
