using System;

namespace BelleVex.SA.Common.Entities
{
    /// <summary>
    /// A level that tickets can be rated on.
    /// </summary>
    public class Level : BaseEntity
    {
        public string Name { set; get; }

        public string Description { set; get; }

        public string Language { set; get; }

        public string Category { set; get; }

        public string LevelCode { set; get; }

        public string LevelInfo { set; get; }

        public Double? Sorting { set; get; }
    }
}
