/*
 * Builds an AutoMapper IMapper by scanning every type in every loaded assembly for types
 * assignable to AutoMapperProfile and adding each one to a single MapperConfiguration; the scan
 * runs again on every call.
 */
using AutoMapper;
using BelleVex.SA.Common.Mapping;
using BelleVex.SA.Exceptions;
using System;
using System.Linq;

namespace BelleVex.SA.Configuration
{
    public class AutoMapperConfiguration
    {
        public IMapper Configure()
        {
            var profiles = AppDomain.CurrentDomain.GetAssemblies().SelectMany(s => s.GetTypes()).Where(a => typeof(AutoMapperProfile).IsAssignableFrom(a));
            var config = new MapperConfiguration(cfg =>
            {
                profiles.ForEach(cfg.AddProfile);
            });

            return config.CreateMapper();
        }
    }
}
