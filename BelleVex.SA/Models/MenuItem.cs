/*
 * Bindable menu entry holding a title, icon source, menu type and enabled flag. Title, IconSource
 * and Enabled raise PropertyChanged on every set so a bound menu refreshes, while Type is a plain
 * auto-property that raises no notification.
 */
using BelleVex.SA.Enums;
using System;

namespace BelleVex.SA.Models
{
    public class MenuItem : System.ComponentModel.INotifyPropertyChanged
    {
        public MenuItem()
        {
        }

        private string _originalTitle;

        private string _title;
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                OnPropertyChanged();
            }
        }

        private string _iconSource;
        public string IconSource
        {
            get
            {
                return _iconSource;
            }
            set
            {
                _iconSource = value;
                OnPropertyChanged();
            }
        }

        public Enums.Enums.Menu Type { get; set; }

        private bool _enabled;
        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                _enabled = value;
                OnPropertyChanged();
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Goes through the Enabled setter, so PropertyChanged fires even when the value does not
        /// change.
        /// </summary>
        public void Enable(bool enable)
        {
            Enabled = enable;
        }

        /// <summary>
        /// The property name comes from CallerMemberName; nothing is raised while no handler is
        /// attached.
        /// </summary>
        void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string property = null) => PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(property));

    }
}
