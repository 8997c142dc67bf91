using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using BelleVex.ODBC;
using BelleVex.SA.Common.Enums;

namespace BelleVex.SA.Common.Entities
{
    /// <summary>
    /// Base of every stored record: the key, the client it belongs to, the server's timestamps and
    /// the flags that mark a local change still to be sent.
    /// </summary>
    public abstract class BaseEntity : INotifyPropertyChanged
    {
        [Key]
        [FMField("UUID", FMFieldType.CharacterStr)]
        public string UUID { set; get; }

        public string Client { set; get; }

        public DateTime? CreatedAt { set; get; }

        public DateTime? UpdatedAt { set; get; }

        public DateTime? DeletedAt { set; get; }

        public bool RemotelyCreated { set; get; }

        public bool RemotelyChanged { set; get; }

        public bool RemotelyDeleted { set; get; }

        /// <summary>
        /// The server's last change of this record; the next fetch of changes asks for what came
        /// after the latest of these.
        /// </summary>
        [NotMapped]
        public DateTime SyncTime
        {
            get { return UpdatedAt ?? CreatedAt ?? DateTime.MinValue; }
        }

        /// <summary>
        /// The server's deletion of this record; the next fetch of deletes asks for what came after
        /// the latest of these.
        /// </summary>
        [NotMapped]
        public DateTime SyncTimeDeleted
        {
            get { return DeletedAt ?? DateTime.MinValue; }
        }

        [NotMapped]
        public SyncState SyncState
        {
            get
            {
                if (RemotelyCreated)
                    return SyncState.NewEntity;
                if (RemotelyDeleted)
                    return SyncState.Deleted;
                if (RemotelyChanged)
                    return SyncState.Changed;
                return SyncState.Synced;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Copies the server's values of another record into this one; the key and the sync flags
        /// stay as they are.
        /// </summary>
        public virtual void UpdateEntity(BaseEntity other)
        {
            if (other != null)
            {
                Client = other.Client ?? Client;
                CreatedAt = other.CreatedAt;
                UpdatedAt = other.UpdatedAt;
                DeletedAt = other.DeletedAt;
            }
        }

        /// <summary>
        /// Tells bindings that the values of this record have changed.
        /// </summary>
        public virtual void PropertiesUpdated()
        {
            OnPropertyChanged(nameof(RemotelyCreated));
            OnPropertyChanged(nameof(RemotelyChanged));
            OnPropertyChanged(nameof(RemotelyDeleted));
            OnPropertyChanged(nameof(SyncState));
        }
    }
}
