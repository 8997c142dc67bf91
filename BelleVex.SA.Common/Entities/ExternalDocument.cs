using System;
using BelleVex.SA.Common.Enums;

namespace BelleVex.SA.Common.Entities
{
    /// <summary>
    /// A document the server offers for download; LatestLocalFile tells that the file on the device is the current one.
    /// </summary>
    public class ExternalDocument : BaseEntity
    {
        public string Title { set; get; }

        public string Description { set; get; }

        public ExternalDocumentType DocumentType { set; get; }

        public string DocumentUrl { set; get; }

        public bool LatestLocalFile { set; get; }

        public override void UpdateEntity(BaseEntity other)
        {
            base.UpdateEntity(other);
            if (other is ExternalDocument externalDocument)
            {
                Title = externalDocument.Title;
                Description = externalDocument.Description;
                DocumentType = externalDocument.DocumentType;
                DocumentUrl = externalDocument.DocumentUrl;
                LatestLocalFile = externalDocument.LatestLocalFile;
            }
        }
    }
}
