/*
 * Holds a client's identity, contact data and texts. Unlike the stored records it does not derive
 * from BaseEntity, so it has no key attribute, sync flags or server timestamps.
 */
using System.Collections.Generic;
using BelleVex.SA.Common.Impl.Classes;

namespace BelleVex.SA.Common.Entities
{
    /// <summary>
    /// A client's settings and texts; each Resource list holds one entry per language.
    /// </summary>
    public class Client
    {
        public string Id { set; get; }

        public string Name { set; get; }

        public string WebDirectUrl { set; get; }

        public string Logo { set; get; }

        public string Title { set; get; }

        public string Phone { set; get; }

        /// <summary>
        /// Gdpr1 to Gdpr5 are five separate texts of the same shape.
        /// </summary>
        public List<Resource> Gdpr1 { set; get; }

        public List<Resource> Gdpr2 { set; get; }

        public List<Resource> Gdpr3 { set; get; }

        public List<Resource> Gdpr4 { set; get; }

        public List<Resource> Gdpr5 { set; get; }

        public List<Resource> NewBooking { set; get; }

        public List<Resource> ExtendTicket { set; get; }

        public List<Resource> GdprLinks { set; get; }

        public List<Resource> NavLinks { set; get; }
    }
}
